using System;
using Microsoft.WindowsCE.Forms;
using System.Runtime.InteropServices;

namespace InTheHand.WindowsMobile.PocketOutlook
{
	/// <summary>
	/// Provides a mechanism to listen for item create and change eventss
	/// </summary>
	public class PimCommand : MessageWindow
	{
		int msg;		
		PimEventHandler selectHandler;

		[DllImport("coredll.dll")]
		private static extern int RegisterWindowMessage(string name);

		/// <summary>
		/// Constructs a new instance
		/// </summary>
		/// <param name="filename">The string name of the message to listen for</param>
		public PimCommand(string filename) : base()
		{
			this.msg = RegisterWindowMessage(filename.ToLower());
		}

		protected override void WndProc(ref Microsoft.WindowsCE.Forms.Message m)
		{
			if (m.Msg == this.msg)
			{
				if (selectHandler != null)
					selectHandler(this, new PimEventArgs((ItemType)(int)m.LParam, (int)m.WParam, string.Empty));
				m.Result = this.Hwnd;
			}
			base.WndProc(ref m);
		}

		/// <summary>
		/// Occurs when a PIm object is changed
		/// </summary>
		public event PimEventHandler Select
		{
			add { selectHandler += value; }
			remove { selectHandler -= value; }
		}
	}
}
