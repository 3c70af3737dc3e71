/*
 * Stand-in for the device's PIM applications picking a context-menu entry, and for a program's
 * message loop on the device.
 */
using System;
using System.Collections.Generic;

namespace DeviceStandIn
{
	public static partial class Device
	{
		private const string MenuExtensions = @"SOFTWARE\InTheHand\MenuExtensions";
		private static readonly List<string> launched = new List<string>();

		/// <summary>The commands the device launched for picked entries whose program was not running, with their parameters.</summary>
		public static List<string> Launched
		{
			get { lock (launched) return new List<string>(launched); }
		}

		/// <summary>
		/// A user picks the entry of this caption on a context menu (an ExtensibleMenu value) with
		/// these items selected: each registered entry's window titled MenuExtension_&lt;id&gt; gets
		/// WM_COPYDATA, 8 bytes an item with the OID in the upper four, the item type in dwData.
		/// </summary>
		public static void PickMenuEntry(int menu, string caption, int itemType, params int[] oids)
		{
			RegistryNode root = Registry.Find(MenuExtensions, false);
			if (root == null)
				return;
			List<KeyValuePair<string, RegistryNode>> picked = new List<KeyValuePair<string, RegistryNode>>();
			lock (Registry)
			{
				foreach (KeyValuePair<string, RegistryNode> entry in root.Keys)
				{
					object entryMenu, text;
					if (entry.Value.Values.TryGetValue("Menu", out entryMenu) && (Int(entryMenu) & menu) != 0
						&& entry.Value.Values.TryGetValue("", out text) && caption.Equals(text))
						picked.Add(entry);
				}
			}
			foreach (KeyValuePair<string, RegistryNode> entry in picked)
			{
				List<IntPtr> windows = WindowManager.Find("MenuExtension_" + entry.Key, false);
				if (windows.Count == 0)
				{
					object command, arguments;
					if (entry.Value.Values.TryGetValue("Command", out command))
						lock (launched)
							launched.Add(command + (entry.Value.Values.TryGetValue("Params", out arguments) ? " " + arguments : ""));
					continue;
				}
				byte[] data = new byte[8 * oids.Length];
				for (int i = 0; i < oids.Length; i++)
					BitConverter.GetBytes(oids[i]).CopyTo(data, 8 * i + 4);
				SendCopyData(windows, itemType, data);
			}
		}

		/// <summary>The calling program's message loop: dispatches the messages posted to this thread so far.</summary>
		public static void PumpMessages()
		{
			WindowManager.PostQuit();
			Microsoft.WindowsCE.Forms.Message message;
			while (WindowManager.GetMessage(out message))
				WindowManager.Dispatch(message);
		}
	}
}
