/*
 * Stand-in for the Windows Mobile device itself: its COM object table, its native memory and its
 * registry, and the calls by which the device acts on its own (for the example and the tests).
 * It keeps its data in memory and computes every answer from it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Runtime.Loader;
using InTheHand.Runtime.InteropServices;

namespace DeviceStandIn
{
	/// <summary>An object of the device that answers calls on its interface pointers by vtable byte offset.</summary>
	public abstract class DeviceObject
	{
		/// <summary>The interface a pointer to this object for iface gives, or null if it has none of that name.</summary>
		internal virtual string ViewFor(string iface, string current)
		{
			return current;
		}

		internal virtual int Call(string view, int offset, object[] args)
		{
			return Device.E_NOTIMPL;
		}
	}

	public static partial class Device
	{
		internal const int S_OK = 0;
		internal const int E_NOTIMPL = unchecked((int)0x80004001);
		internal const int E_POINTER = unchecked((int)0x80004003);
		internal const int E_INVALIDARG = unchecked((int)0x80070057);
		internal const int MAPI_E_NOT_FOUND = unchecked((int)0x8004010F);

		/// <summary>Held while the device answers a call.</summary>
		internal static readonly object Sync = new object();

		private sealed class Entry
		{
			internal DeviceObject Target;
			internal string View;
		}

		private static readonly Dictionary<long, Entry> objects = new Dictionary<long, Entry>();
		private static long nextPointer = 0x10000;

		internal static RegistryNode Registry = new RegistryNode();

		[ModuleInitializer]
		internal static unsafe void Start()
		{
			AssemblyLoadContext.Default.ResolvingUnmanagedDll += delegate (Assembly assembly, string name)
			{
				if (name != "cemapi.dll" && name != "coredll.dll")
					return IntPtr.Zero;
				return NativeLibrary.Load(Path.Combine(Path.GetDirectoryName(typeof(Device).Assembly.Location), "libdevice.so"));
			};
			Native.DeviceSetLogonHook(&Logon);
			Reset();
		}

		/// <summary>Makes the device new again: its stores hold only what a new device holds and its registry is empty.</summary>
		public static void Reset()
		{
			lock (Sync)
			{
				objects.Clear();
				Registry = new RegistryNode();
				lock (launched)
					launched.Clear();
				ResetMapi();
				ResetPim();
			}
		}

		internal static IntPtr Add(DeviceObject target, string view)
		{
			lock (Sync)
			{
				nextPointer += 8;
				objects[nextPointer] = new Entry { Target = target, View = view };
				return (IntPtr)nextPointer;
			}
		}

		internal static DeviceObject Lookup(IntPtr pointer)
		{
			lock (Sync)
			{
				Entry entry;
				return objects.TryGetValue((long)pointer, out entry) ? entry.Target : null;
			}
		}

		/// <summary>Calls the slot at this byte offset of the interface behind the pointer.</summary>
		internal static int Invoke(IntPtr pointer, int offset, object[] args)
		{
			lock (Sync)
			{
				Entry entry;
				if (!objects.TryGetValue((long)pointer, out entry))
					return E_POINTER;
				if (offset == 4)
					return S_OK;
				if (offset == 8)
				{
					objects.Remove((long)pointer);
					return S_OK;
				}
				return entry.Target.Call(entry.View, offset, args);
			}
		}

		internal static IntPtr QueryInterface(IntPtr pointer, string iface)
		{
			lock (Sync)
			{
				Entry entry;
				if (!objects.TryGetValue((long)pointer, out entry))
					return IntPtr.Zero;
				string view = entry.Target.ViewFor(iface, entry.View);
				if (view == null)
					return IntPtr.Zero;
				return view == entry.View ? pointer : Add(entry.Target, view);
			}
		}

		/// <summary>The address an argument gives: a pinned handle, a pointer, or a 32-bit device pointer.</summary>
		internal static IntPtr Addr(object arg)
		{
			if (arg is GCHandle)
				return ((GCHandle)arg).AddrOfPinnedObject();
			if (arg is ByRefWrapper)
				return ((ByRefWrapper)arg).Address;
			if (arg is IntPtr)
				return (IntPtr)arg;
			if (arg == null)
				return IntPtr.Zero;
			return (IntPtr)Int(arg);
		}

		internal static int Int(object arg)
		{
			if (arg is uint)
				return unchecked((int)(uint)arg);
			if (arg is IntPtr)
				return ((IntPtr)arg).ToInt32();
			return Convert.ToInt32(arg);
		}

		/// <summary>Writes an output through a pinned out cell, as wide as the cell is.</summary>
		internal static void Out(object cell, object value)
		{
			GCHandle handle = (GCHandle)cell;
			IntPtr address = handle.AddrOfPinnedObject();
			object target = handle.Target;
			if (target is IntPtr)
				Marshal.WriteIntPtr(address, value is IntPtr ? (IntPtr)value : (IntPtr)Int(value));
			else if (target is long)
				Marshal.WriteInt64(address, Convert.ToInt64(value));
			else if (target is double)
				Marshal.WriteInt64(address, BitConverter.DoubleToInt64Bits((double)value));
			else
				Marshal.WriteInt32(address, Int(value));
		}

		internal static byte[] Bytes(IntPtr address, int count)
		{
			byte[] data = new byte[count];
			if (count > 0)
				Marshal.Copy(address, data, 0, count);
			return data;
		}

		/// <summary>Broadcasts a PIM command: the message registered under its name, wParam the OID, lParam the item type.</summary>
		public static void SendPimCommand(string command, int oid, int itemType)
		{
			int msg = Native.RegisterWindowMessage(command);
			WindowManager.Send(WindowManager.Broadcast, msg, (IntPtr)oid, (IntPtr)itemType);
		}
	}

	/// <summary>A registry key of the device: subkeys and values, names in any case.</summary>
	public sealed class RegistryNode
	{
		internal readonly Dictionary<string, RegistryNode> Keys = new Dictionary<string, RegistryNode>(StringComparer.OrdinalIgnoreCase);
		internal readonly Dictionary<string, object> Values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		internal RegistryNode Find(string path, bool create)
		{
			lock (Device.Registry)
			{
				RegistryNode node = this;
				foreach (string name in path.Split(new char[] { '\\' }, StringSplitOptions.RemoveEmptyEntries))
				{
					RegistryNode child;
					if (!node.Keys.TryGetValue(name, out child))
					{
						if (!create)
							return null;
						child = node.Keys[name] = new RegistryNode();
					}
					node = child;
				}
				return node;
			}
		}
	}

	/// <summary>The device's native library (native/device.c).</summary>
	internal static unsafe class Native
	{
		[DllImport("coredll.dll")]
		internal static extern IntPtr LocalAlloc(int uFlags, int uBytes);

		[DllImport("coredll.dll")]
		internal static extern IntPtr LocalFree(IntPtr hMem);

		[DllImport("coredll.dll")]
		internal static extern int MAPIAllocateBuffer(int cbSize, out IntPtr lppBuffer);

		[DllImport("coredll.dll")]
		internal static extern int MAPIAllocateMore(int cbSize, IntPtr lpObject, out IntPtr lppBuffer);

		[DllImport("coredll.dll")]
		internal static extern int RegisterWindowMessage(string name);

		[DllImport("coredll.dll")]
		internal static extern void DeviceSetLogonHook(delegate* unmanaged<IntPtr*, int> hook);
	}
}
