/*
 * Stand-in for the device's window manager: hidden windows with handles and titles, one message
 * queue per thread, posted and sent messages (a broadcast reaches every window), GetMessage and
 * DispatchMessage, and finding windows by title.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Microsoft.WindowsCE.Forms;

namespace DeviceStandIn
{
	internal static class WindowManager
	{
		internal static readonly IntPtr Broadcast = (IntPtr)0xFFFF;
		private const int WM_QUIT = 0x0012;

		private sealed class Window
		{
			internal MessageWindow Owner;
			internal string Title = "";
			internal int Thread;
		}

		/// <summary>A message sent from another thread: its owner's thread calls WndProc and signals.</summary>
		private sealed class Sent
		{
			internal Message Message;
			internal readonly ManualResetEvent Done = new ManualResetEvent(false);
		}

		private static readonly Dictionary<long, Window> windows = new Dictionary<long, Window>();
		private static readonly Dictionary<int, Queue<object>> queues = new Dictionary<int, Queue<object>>();
		private static long nextHandle = 0x100;

		internal static IntPtr Create(MessageWindow owner)
		{
			lock (windows)
			{
				nextHandle += 2;
				windows[nextHandle] = new Window { Owner = owner, Thread = System.Threading.Thread.CurrentThread.ManagedThreadId };
				return (IntPtr)nextHandle;
			}
		}

		internal static void Destroy(IntPtr hwnd)
		{
			lock (windows)
			{
				windows.Remove((long)hwnd);
			}
		}

		internal static string GetTitle(IntPtr hwnd)
		{
			lock (windows)
			{
				Window w;
				return windows.TryGetValue((long)hwnd, out w) ? w.Title : null;
			}
		}

		internal static void SetTitle(IntPtr hwnd, string title)
		{
			lock (windows)
			{
				Window w;
				if (windows.TryGetValue((long)hwnd, out w))
					w.Title = title ?? "";
			}
		}

		/// <summary>The handles of the windows of this title, or whose titles start with it.</summary>
		internal static List<IntPtr> Find(string title, bool prefix)
		{
			List<IntPtr> found = new List<IntPtr>();
			lock (windows)
			{
				foreach (KeyValuePair<long, Window> w in windows)
					if (prefix ? w.Value.Title.StartsWith(title, StringComparison.Ordinal) : w.Value.Title == title)
						found.Add((IntPtr)w.Key);
			}
			return found;
		}

		/// <summary>Posts WM_QUIT to the calling thread.</summary>
		internal static void PostQuit()
		{
			Enqueue(System.Threading.Thread.CurrentThread.ManagedThreadId, Message.Create(IntPtr.Zero, WM_QUIT, IntPtr.Zero, IntPtr.Zero));
		}

		private static List<IntPtr> Targets(IntPtr hwnd)
		{
			if (hwnd != Broadcast)
				return new List<IntPtr> { hwnd };
			lock (windows)
			{
				List<IntPtr> all = new List<IntPtr>();
				foreach (long handle in windows.Keys)
					all.Add((IntPtr)handle);
				return all;
			}
		}

		private static Queue<object> QueueOf(int thread)
		{
			Queue<object> queue;
			if (!queues.TryGetValue(thread, out queue))
				queue = queues[thread] = new Queue<object>();
			return queue;
		}

		private static void Enqueue(int thread, object item)
		{
			lock (queues)
			{
				QueueOf(thread).Enqueue(item);
				Monitor.PulseAll(queues);
			}
		}

		internal static void Post(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
		{
			foreach (IntPtr target in Targets(hwnd))
			{
				Window w;
				lock (windows)
				{
					if (!windows.TryGetValue((long)target, out w))
						continue;
				}
				Enqueue(w.Thread, Message.Create(target, msg, wParam, lParam));
			}
		}

		/// <summary>Calls each window's WndProc on its own thread and gives the last result.</summary>
		internal static IntPtr Send(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam)
		{
			IntPtr result = IntPtr.Zero;
			foreach (IntPtr target in Targets(hwnd))
			{
				Window w;
				lock (windows)
				{
					if (!windows.TryGetValue((long)target, out w))
						continue;
				}
				Message m = Message.Create(target, msg, wParam, lParam);
				if (w.Thread == System.Threading.Thread.CurrentThread.ManagedThreadId)
				{
					w.Owner.Dispatch(ref m);
					result = m.Result;
				}
				else
				{
					Sent sent = new Sent { Message = m };
					Enqueue(w.Thread, sent);
					if (sent.Done.WaitOne(10000))
						result = sent.Message.Result;
				}
			}
			return result;
		}

		/// <summary>Waits for the next posted message of this thread, answering sent ones meanwhile; false for WM_QUIT.</summary>
		internal static bool GetMessage(out Message message)
		{
			int thread = System.Threading.Thread.CurrentThread.ManagedThreadId;
			while (true)
			{
				object item;
				lock (queues)
				{
					Queue<object> queue = QueueOf(thread);
					while (queue.Count == 0)
						Monitor.Wait(queues);
					item = queue.Dequeue();
				}
				Sent sent = item as Sent;
				if (sent != null)
				{
					Dispatch(ref sent.Message);
					sent.Done.Set();
					continue;
				}
				message = (Message)item;
				return message.Msg != WM_QUIT;
			}
		}

		internal static void Dispatch(Message message)
		{
			Dispatch(ref message);
		}

		private static void Dispatch(ref Message message)
		{
			Window w;
			lock (windows)
			{
				if (!windows.TryGetValue((long)message.HWnd, out w))
					return;
			}
			w.Owner.Dispatch(ref message);
		}
	}
}
