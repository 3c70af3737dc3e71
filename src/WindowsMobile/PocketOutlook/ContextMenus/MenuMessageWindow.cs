/*
 * Hidden window that receives selected item ids by WM_COPYDATA, queues them and posts itself
 * 0x8001 so that MenuClicked is raised later from its own WndProc. Create builds the window on the
 * caller's thread or on one shared background pump thread. Windows on that thread are created on
 * request by message 0x8002, and their handles are kept in a static list. Disposing the last
 * listed window stops the pump.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Microsoft.WindowsCE.Forms;
using System.Runtime.InteropServices;
using InTheHand.WindowsCE;
using InTheHand.WindowsCE.Forms;
using System.Threading;

namespace InTheHand.WindowsMobile.PocketOutlook.ContextMenus
{
	internal class MenuMessageWindow : MessageWindow2, IDisposable
	{
		internal const string WindowPrefix = "MenuExtension_";

		/// <summary>
		/// True while the pump loop runs. StopMessagePump, unless called on the pump thread, waits
		/// for it to turn false.
		/// </summary>
		static bool pumping = false;
		/// <summary>
		/// Handoff slot: Create clears it, the pump thread fills it, and Create polls until it is
		/// set.
		/// </summary>
		private static MenuMessageWindow newWindow;
		private static Thread pumpThread;
		/// <summary>
		/// Handles of windows created on the pump thread. windows[0] receives the create and stop
		/// requests, so those requests reach the pump thread's queue.
		/// </summary>
		private static ArrayList windows = new ArrayList();
		
		protected Queue messageQueue;

		public MenuMessageWindow()
		{
			messageQueue = new Queue();
		}

		public static MenuMessageWindow Create(bool useCustomMessagePump)
		{
			MenuMessageWindow window;
			// The lock lets only one caller use the newWindow slot at a time.
			lock (typeof(MenuMessageWindow))
			{
				window = null;
				if (!useCustomMessagePump)
				{
					window = new MenuMessageWindow();
				}
				else
				{
					newWindow = null;
					if (pumpThread == null)
					{
						pumpThread = new Thread(new ThreadStart(MessagePump));
						pumpThread.Start();
						while (newWindow == null)
						{
							Thread.Sleep(100);
						}
						window = newWindow;
					}
					else
					{
						// A window belongs to the thread that creates it, so the pump thread is
						// asked to create this one.
						Microsoft.WindowsCE.Forms.Message message = new Microsoft.WindowsCE.Forms.Message();
						message.Msg = 0x8002;
						message.HWnd = (IntPtr)windows[0];
						MessageWindow.PostMessage(ref message);
						while (newWindow == null)
						{
							Thread.Sleep(100);
						}
						window = newWindow;
					}
					newWindow = null;
				}
			}
			return window;
		}
		
		public void Dispose()
		{
			// Windows created on the caller's thread are not listed, so disposing them never stops
			// the pump.
			if (windows.Contains(this.Hwnd))
			{
				if (windows.Count == 1)
				{
					StopMessagePump();
				}
				windows.Remove(this.Hwnd);
			}
			base.Dispose();
			GC.SuppressFinalize(this);
		}

		private static void MessagePump()
		{
			newWindow = new MenuMessageWindow();
			windows.Add(newWindow.Hwnd);
			pumping = true;
			NativeMethods.MSG msg;
			while (NativeMethods.GetMessage(out msg, IntPtr.Zero, 0, 0))
			{
				// The create request is handled here and not dispatched. Every message is followed
				// by a 500 ms sleep.
				if (msg.message == 0x8002)
				{
					newWindow = new MenuMessageWindow();
					windows.Add(newWindow.Hwnd);
				}
				else
				{
					NativeMethods.DispatchMessage(ref msg);
				}
				System.Threading.Thread.Sleep(500);
			}
			pumping = false;
		}

		protected static void StopMessagePump()
		{
			// Posts 0x0012 to the first window, then waits until the loop exits and clears
			// pumping; on the pump thread itself the loop exits once the caller returns.
			if (pumping)
			{
				Microsoft.WindowsCE.Forms.Message message = new Microsoft.WindowsCE.Forms.Message();
				message.HWnd = (IntPtr)windows[0];
				message.Msg = 0x0012;
				MessageWindow.PostMessage(ref message);
				while (pumping && Thread.CurrentThread != pumpThread)
				{
					Thread.Sleep(100);
				}
				pumpThread = null;
			}
		}

		protected override void WndProc(ref Microsoft.WindowsCE.Forms.Message msg)
		{
			if (msg.Msg == 0x4A) // WM_COPYDATA
			{
				try
				{
					NativeMethods.COPYDATASTRUCT copyData = (NativeMethods.COPYDATASTRUCT)Marshal.PtrToStructure(msg.LParam, typeof(NativeMethods.COPYDATASTRUCT));
					// Each entry is 8 bytes and the id is read from its upper four. Example:
					// cbData 24 gives 3 ids, read at offsets 4, 12 and 20.
					int numOids = copyData.cbData/8;
					int[] oids = new int[numOids];
					for (int i = 0; i < oids.Length; i++)
					{
						oids[i] = Marshal.ReadInt32(copyData.lpData, (i * 8) + 4);
					}
					ItemType itemType = (ItemType)copyData.dwData;
					// Ids and type are queued as a pair, and the 0x8001 handler dequeues them in
					// the same order.
					messageQueue.Enqueue(oids);
					messageQueue.Enqueue(itemType);
					Microsoft.WindowsCE.Forms.Message message = Microsoft.WindowsCE.Forms.Message.Create(this.Hwnd, 0x8001, IntPtr.Zero, IntPtr.Zero);
					MessageWindow.PostMessage(ref message);
				}
				catch (Exception)
				{	//If the context menu is poorly implemented, the application selected items that aren't supported will fail.
					//We catch the exception here to at least allow the current application to proceed.
				}
			}
			else if (msg.Msg == 0x8001)
			{
				// An empty queue means no event.
				if (messageQueue.Count > 0)
				{
					int[] oids = (int[])messageQueue.Dequeue();
					ItemType itemType = (ItemType)messageQueue.Dequeue();
					if (MenuClicked != null)
					{
						MenuClicked(this, new MenuExtensionEventArgs(oids, itemType));
					}
				}
			}
			base.WndProc(ref msg);
		}

		public event MenuExtensionEventHandler MenuClicked;
	}
}
