using System;
using System.ComponentModel;
using System.Reflection;

namespace ZennoRix.Tools
{
    /// <summary>
    /// Resources of a type: from the calling assembly when it holds them, else from the type's own assembly
    /// </summary>
    public class CustomComponentRM : ComponentResourceManager
    {
        public CustomComponentRM(Assembly aCalling, Assembly aOwn, Type aType)
            : base(aType)
        {
            bool inCalling = aCalling != null
                && Array.IndexOf(aCalling.GetManifestResourceNames(), aType.FullName + ".resources") >= 0;
            MainAssembly = inCalling ? aCalling : aOwn;
        }
    }
}
