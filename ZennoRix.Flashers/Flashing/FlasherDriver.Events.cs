using ZennoRix.Flashers;

namespace Flashing
{
	partial class FlasherDriver
	{
		/// <summary>
		/// Signature of DoProgram, which Program runs through BeginInvoke.
		/// </summary>
		private delegate bool ExecuteCallback(byte[] body);

		public event FlasherCompleted OnCompeleted
		{
			add { _Completed += value; }
			remove { _Completed -= value; }
		}

		public event FlasherProgress OnProgress
		{
			add { _Progress += value; }
			remove { _Progress -= value; }
		}
	}
}
