using System;
using System.Windows.Forms;

using ZennoRix.Module;
using ZennoRix.PlasmaProc;
using ZennoRix.Combobox;
using ZennoRix.RecipeEditor;
using ZennoRix.StageEditor.Common;
using ZennoRix.XmlLib;
using ZennoRix.CrossValidation;
using ZennoRix.NameValidation.CreateRecipeName;

namespace ZennoRix.PlasmaProc
{
    public class ProcessVariant
    {
        public ProcessType Type { get; set; }   // Process Type
        public string TypeName { get; set; }    // Process Name

        public ProcessVariant(ProcessType type, string typeName)
        {
            this.Type = type;
            this.TypeName = typeName;
        }
    }
}
