/*
 * Stand-in for the .NET Compact Framework's Microsoft.WindowsCE.Forms (MessageWindow, Message) and
 * for the maker's InTheHand.WindowsCE.Forms (MessageWindow2, NativeMethods): hidden windows on the
 * stand-in device's window manager.
 */
using System;
using System.Runtime.InteropServices;
using DeviceStandIn;

namespace Microsoft.WindowsCE.Forms
{
	public struct Message
	{
		public IntPtr HWnd { get; set; }
		public int Msg { get; set; }
		public IntPtr WParam { get; set; }
		public IntPtr LParam { get; set; }
		public IntPtr Result { get; set; }

		public static Message Create(IntPtr hWnd, int msg, IntPtr wparam, IntPtr lparam)
		{
			Message m = new Message();
			m.HWnd = hWnd;
			m.Msg = msg;
			m.WParam = wparam;
			m.LParam = lparam;
			return m;
		}
	}

	/// <summary>A hidden window, owned by the thread that creates it, that receives messages in WndProc.</summary>
	public class MessageWindow : IDisposable
	{
		private IntPtr hwnd;

		public MessageWindow()
		{
			this.hwnd = WindowManager.Create(this);
		}

		public IntPtr Hwnd
		{
			get { return this.hwnd; }
		}

		protected virtual void WndProc(ref Message m)
		{
		}

		internal void Dispatch(ref Message m)
		{
			WndProc(ref m);
		}

		public void Dispose()
		{
			WindowManager.Destroy(this.hwnd);
		}

		public static void PostMessage(ref Message message)
		{
			WindowManager.Post(message.HWnd, message.Msg, message.WParam, message.LParam);
		}

		public static void SendMessage(ref Message message)
		{
			message.Result = WindowManager.Send(message.HWnd, message.Msg, message.WParam, message.LParam);
		}
	}
}

namespace InTheHand.WindowsCE.Forms
{
	/// <summary>A MessageWindow with a title, by which other programs find it.</summary>
	public class MessageWindow2 : Microsoft.WindowsCE.Forms.MessageWindow
	{
		internal string Text
		{
			get { return WindowManager.GetTitle(Hwnd); }
			set { WindowManager.SetTitle(Hwnd, value); }
		}
	}

	public static class NativeMethods
	{
		[StructLayout(LayoutKind.Sequential)]
		internal struct MSG
		{
			internal IntPtr hwnd;
			internal int message;
			internal IntPtr wParam;
			internal IntPtr lParam;
		}

		[StructLayout(LayoutKind.Sequential)]
		internal struct COPYDATASTRUCT
		{
			internal IntPtr dwData;
			internal int cbData;
			internal IntPtr lpData;
		}

		internal static bool GetMessage(out MSG lpMsg, IntPtr hWnd, int wMsgFilterMin, int wMsgFilterMax)
		{
			Microsoft.WindowsCE.Forms.Message m;
			bool result = WindowManager.GetMessage(out m);
			lpMsg = new MSG();
			lpMsg.hwnd = m.HWnd;
			lpMsg.message = m.Msg;
			lpMsg.wParam = m.WParam;
			lpMsg.lParam = m.LParam;
			return result;
		}

		internal static void DispatchMessage(ref MSG lpMsg)
		{
			WindowManager.Dispatch(Microsoft.WindowsCE.Forms.Message.Create(lpMsg.hwnd, lpMsg.message, lpMsg.wParam, lpMsg.lParam));
		}
	}
}
