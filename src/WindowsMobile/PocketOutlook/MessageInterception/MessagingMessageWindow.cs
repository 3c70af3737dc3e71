/*
 * Hidden window that receives an intercepted message's id by WM_COPYDATA, queues it and posts
 * itself 0x8001 so that MessageReceived is raised later with an SmsMessage built from that id.
 * Window creation follows the same scheme as the menu window: created on the caller's thread, or
 * on one shared pump thread that makes further windows when sent 0x8002. Handles on that thread
 * are tracked, and disposing the last one stops the pump.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using Microsoft.WindowsCE.Forms;
using InTheHand.WindowsCE;
using InTheHand.WindowsCE.Forms;
using System.Runtime.InteropServices;
using System.Threading;

namespace InTheHand.WindowsMobile.PocketOutlook.MessageInterception
{
	internal class MessagingMessageWindow : MessageWindow2, IDisposable
	{
		internal const string WindowPrefix = "MAPIMessageIntercept_";

		static bool pumping = false;
		/// <summary>
		/// Filled by the pump thread and polled by Create. Create holds the type lock while using
		/// it.
		/// </summary>
		private static MessagingMessageWindow newWindow;
		private static Thread pumpThread;
		private static ArrayList windows = new ArrayList();
		
		protected Queue messageQueue;

		public MessagingMessageWindow()
		{
			messageQueue = new Queue();
		}

		public static MessagingMessageWindow Create(bool useCustomMessagePump)
		{
			MessagingMessageWindow window;
			lock (typeof(MessagingMessageWindow))
			{
				window = null;
				if (!useCustomMessagePump)
				{
					window = new MessagingMessageWindow();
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

		/// <summary>
		/// 0x8002 creates another window on this thread. Any other message is dispatched, and each
		/// is followed by a 500 ms sleep.
		/// </summary>
		private static void MessagePump()
		{
			newWindow = new MessagingMessageWindow();
			windows.Add(newWindow.Hwnd);
			pumping = true;
			NativeMethods.MSG msg;
			while (NativeMethods.GetMessage(out msg, IntPtr.Zero, 0, 0))
			{
				if (msg.message == 0x8002)
				{
					newWindow = new MessagingMessageWindow();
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
					// The whole payload, cbData bytes long, becomes the bytes of the ItemId.
					byte[] data = new byte[copyData.cbData];
					Marshal.Copy(copyData.lpData, data, 0, data.Length);
					ItemId itemId = new ItemId(data);
					
					// One id is queued and one 0x8001 posted per notification, so each dequeue
					// matches one post.
					messageQueue.Enqueue(itemId);
					Microsoft.WindowsCE.Forms.Message message = Microsoft.WindowsCE.Forms.Message.Create(this.Hwnd, 0x8001, IntPtr.Zero, IntPtr.Zero);
					MessageWindow.PostMessage(ref message);
				}
				catch (Exception)
				{
				}
			}
			else if (msg.Msg == 0x8001)
			{
				if (messageQueue.Count > 0)
				{
					ItemId itemId = (ItemId)messageQueue.Dequeue();
					// With no subscriber the id is still dequeued and dropped.
					if (MessageReceived != null)
					{
						Message mail = null;
						try
						{
							// If the message cannot be built from the id, the event is skipped.
							mail = new SmsMessage(itemId, true);
						}
						catch (Exception)
						{
							mail = null;
						}
						if (mail != null)
							MessageReceived(this, new MessageInterceptorEventArgs(mail));
					}
				}
			}
			base.WndProc(ref msg);
		}

		public event MessageInterceptorEventHandler MessageReceived;
	}
}
