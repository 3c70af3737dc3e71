/*
 * Stand-in for the maker's runtime library (namespaces InTheHand, InTheHand.Reflection,
 * InTheHand.Runtime.InteropServices and .ComTypes): only the members the library calls. COM calls
 * reach the stand-in device's object table; HGlobal memory is the device's, below 2 GB.
 */
using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using DeviceStandIn;

namespace InTheHand
{
	public static class String2
	{
		internal static bool IsNullOrEmpty(string value)
		{
			return string.IsNullOrEmpty(value);
		}
	}

	public static class Guid2
	{
		internal static Guid NewGuid()
		{
			return Guid.NewGuid();
		}
	}
}

namespace InTheHand.Reflection
{
	public static class Assembly2
	{
		internal static Assembly GetEntryAssembly()
		{
			return Assembly.GetEntryAssembly();
		}
	}
}

namespace InTheHand.Runtime.InteropServices
{
	public enum VarEnum
	{
		VT_I4 = 3,
		VT_DATE = 7,
		VT_BSTR = 8,
		VT_ERROR = 10,
		VT_BOOL = 11,
		VT_UNKNOWN = 13,
		VT_LPWSTR = 31,
		VT_FILETIME = 64,
		VT_BLOB = 65,
		/// <summary>MAPI's PT_BINARY: a count and a pointer, as VT_BLOB.</summary>
		VT_BINARY = 0x0102
	}

	/// <summary>
	/// A managed wrapper over a COM interface pointer that calls its slots by vtable byte offset.
	/// </summary>
	public abstract class ComObject
	{
		protected IntPtr pointer;

		protected ComObject()
		{
		}

		protected ComObject(IntPtr ptr)
		{
			this.pointer = ptr;
		}

		internal IntPtr Pointer
		{
			get { return this.pointer; }
			set { this.pointer = value; }
		}

		/// <summary>Makes an object of a registered COM class and gives its pointer.</summary>
		internal static IntPtr CoCreateInstance(Guid clsid)
		{
			IntPtr p = Device.CreateInstance(clsid);
			if (p == IntPtr.Zero)
				throw new COMException("Class not registered: " + clsid, unchecked((int)0x80040154));
			return p;
		}

		protected int Invoke(int vtableOffset, params object[] args)
		{
			return Device.Invoke(this.pointer, vtableOffset, args ?? new object[0]);
		}

		/// <summary>
		/// Calls a property getter slot with an out cell and converts what it gives by type. The
		/// PIM's "no date" (4501-01-01) comes back as DateTime.MaxValue.
		/// </summary>
		protected object PropertyGet(int vtableOffset, VarEnum type)
		{
			object initial = IntPtr.Zero;
			if (type == VarEnum.VT_I4)
				initial = 0;
			else if (type == VarEnum.VT_DATE)
				initial = 0.0;
			GCHandle cell = GCHandle.Alloc(initial, GCHandleType.Pinned);
			try
			{
				ComMarshal.ThrowExceptionForHR(Invoke(vtableOffset, cell));
				switch (type)
				{
					case VarEnum.VT_DATE:
						DateTime date = DateTime.FromOADate((double)cell.Target);
						return date >= new DateTime(4501, 1, 1) ? DateTime.MaxValue : date;
					case VarEnum.VT_BSTR:
						IntPtr bstr = (IntPtr)cell.Target;
						string value = Marshal.PtrToStringBSTR(bstr);
						Marshal.FreeBSTR(bstr);
						return value;
					default:
						return cell.Target;
				}
			}
			finally
			{
				cell.Free();
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			if (this.pointer != IntPtr.Zero)
			{
				Device.Invoke(this.pointer, 8, new object[0]);
				this.pointer = IntPtr.Zero;
			}
		}

		internal void Dispose()
		{
			Dispose(true);
		}
	}

	public static class ComMarshal
	{
		internal static void ThrowExceptionForHR(int hr)
		{
			if (hr < 0)
				throw new COMException("The device returned 0x" + hr.ToString("X8"), hr);
		}

		internal static IntPtr StringToHGlobalUni(string s)
		{
			return Marshal2.StringToDevice(s);
		}

		internal static void FreeHGlobal(IntPtr hglobal)
		{
			Marshal2.FreeHGlobal(hglobal);
		}
	}

	public static class ComDecimal
	{
		internal static decimal FromOACurrency(long cy)
		{
			return decimal.FromOACurrency(cy);
		}
	}

	public static class ComDateTime
	{
		internal static DateTime FromOADate(double d)
		{
			return DateTime.FromOADate(d);
		}
	}

	public static class Marshal2
	{
		internal static IntPtr AllocHGlobal(int cb)
		{
			return Native.LocalAlloc(0x40, cb);
		}

		internal static void FreeHGlobal(IntPtr hglobal)
		{
			Native.LocalFree(hglobal);
		}

		internal static IntPtr StringToDevice(string s)
		{
			IntPtr p = AllocHGlobal((s.Length + 1) * 2);
			Marshal.Copy(s.ToCharArray(), 0, p, s.Length);
			Marshal.WriteInt16(p, s.Length * 2, 0);
			return p;
		}

		/// <summary>Reads a 32-bit device pointer.</summary>
		internal static IntPtr ReadIntPtr(IntPtr ptr, int ofs)
		{
			return (IntPtr)Marshal.ReadInt32(ptr, ofs);
		}

		/// <summary>Wraps an interface pointer in the given wrapper type, asking the object for that interface.</summary>
		internal static object GetTypedObjectForIUnknown(IntPtr pUnk, Type t)
		{
			if (pUnk == IntPtr.Zero)
				return null;
			IntPtr p = Device.QueryInterface(pUnk, t.Name);
			if (p == IntPtr.Zero)
				throw new InvalidCastException("The object does not support " + t.Name);
			ConstructorInfo ctor = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new Type[] { typeof(IntPtr) }, null);
			if (ctor != null)
				return ctor.Invoke(new object[] { p });
			ComObject o = (ComObject)Activator.CreateInstance(t, true);
			o.Pointer = p;
			return o;
		}

		internal static IntPtr GetIUnknownForObject(object o)
		{
			return ((ComObject)o).Pointer;
		}

		internal static int ReleaseComObject(object o)
		{
			((ComObject)o).Dispose();
			return 0;
		}

		/// <summary>Reads a VARIANT-shaped value (type in the first two bytes, value at 8).</summary>
		internal static object GetObjectForNativeVariant(IntPtr pSrcNativeVariant)
		{
			IntPtr p = pSrcNativeVariant;
			switch ((VarEnum)(ushort)Marshal.ReadInt16(p))
			{
				case VarEnum.VT_I4:
				case VarEnum.VT_ERROR:
					return Marshal.ReadInt32(p, 8);
				case VarEnum.VT_BOOL:
					return Marshal.ReadInt16(p, 8) != 0;
				case VarEnum.VT_LPWSTR:
					return Marshal.PtrToStringUni(ReadIntPtr(p, 8));
				case VarEnum.VT_FILETIME:
					return DateTime.FromFileTime(Marshal.ReadInt64(p, 8));
				case VarEnum.VT_DATE:
					return DateTime.FromOADate(BitConverter.Int64BitsToDouble(Marshal.ReadInt64(p, 8)));
				case VarEnum.VT_BINARY:
				case VarEnum.VT_BLOB:
					byte[] data = new byte[Marshal.ReadInt32(p, 8)];
					Marshal.Copy(ReadIntPtr(p, 12), data, 0, data.Length);
					return data;
				default:
					return null;
			}
		}

		/// <summary>Writes a value in the VARIANT shape GetObjectForNativeVariant reads.</summary>
		internal static void GetNativeVariantForObject(object obj, IntPtr pDstNativeVariant)
		{
			IntPtr p = pDstNativeVariant;
			VarEnum type;
			if (obj is int)
			{
				type = VarEnum.VT_I4;
				Marshal.WriteInt32(p, 8, (int)obj);
			}
			else if (obj is bool)
			{
				type = VarEnum.VT_BOOL;
				Marshal.WriteInt32(p, 8, (bool)obj ? 1 : 0);
			}
			else if (obj is string)
			{
				type = VarEnum.VT_LPWSTR;
				Marshal.WriteInt32(p, 8, StringToDevice((string)obj).ToInt32());
			}
			else if (obj is DateTime)
			{
				type = VarEnum.VT_FILETIME;
				Marshal.WriteInt64(p, 8, ((DateTime)obj).ToFileTime());
			}
			else
				throw new ArgumentException("Unsupported variant type: " + obj.GetType(), "obj");
			Marshal.WriteInt16(p, (short)type);
		}

		internal static void ThrowExceptionForHR(int hr)
		{
			ComMarshal.ThrowExceptionForHR(hr);
		}
	}

	/// <summary>
	/// Pins objects for native calls. The address it gives for a structure field is a copy of the
	/// object in device memory, below 2 GB, taken when the address is asked for.
	/// </summary>
	public static class GCHandleHelper
	{
		private static readonly ConditionalWeakTable<object, DeviceCopy> copies = new ConditionalWeakTable<object, DeviceCopy>();

		private sealed class DeviceCopy
		{
			internal IntPtr address;

			~DeviceCopy()
			{
				Marshal2.FreeHGlobal(address);
			}
		}

		internal static GCHandle Alloc(object value)
		{
			return GCHandle.Alloc(value, GCHandleType.Pinned);
		}

		internal static IntPtr AddrOfPinnedObject(GCHandle handle)
		{
			object target = handle.Target;
			int size = target is Array ? Buffer.ByteLength((Array)target) : Marshal.SizeOf(target.GetType());
			DeviceCopy copy = copies.GetValue(target, delegate { return new DeviceCopy { address = Marshal2.AllocHGlobal(size) }; });
			byte[] bytes = new byte[size];
			Marshal.Copy(handle.AddrOfPinnedObject(), bytes, 0, size);
			Marshal.Copy(bytes, 0, copy.address, size);
			return copy.address;
		}
	}

	/// <summary>Passes a byte array to a native call by reference.</summary>
	public sealed class ByRefWrapper
	{
		private GCHandle handle;

		internal ByRefWrapper(byte[] data)
		{
			this.handle = GCHandle.Alloc(data, GCHandleType.Pinned);
		}

		internal IntPtr Address
		{
			get { return this.handle.AddrOfPinnedObject(); }
		}

		internal void Dispose()
		{
			if (this.handle.IsAllocated)
				this.handle.Free();
		}
	}

	/// <summary>A Stream over a COM IStream.</summary>
	public class ComStream : Stream
	{
		private ComTypes.IStream stream;

		internal ComStream(ComTypes.IStream stream)
		{
			this.stream = stream;
		}

		public override bool CanRead { get { return true; } }
		public override bool CanSeek { get { return true; } }
		public override bool CanWrite { get { return true; } }

		public override long Length
		{
			get
			{
				long position = Position;
				long length = stream.Seek(0, SeekOrigin.End);
				stream.Seek(position, SeekOrigin.Begin);
				return length;
			}
		}

		public override long Position
		{
			get { return stream.Seek(0, SeekOrigin.Current); }
			set { stream.Seek(value, SeekOrigin.Begin); }
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			byte[] data = new byte[count];
			int read = stream.Read(data, count);
			Buffer.BlockCopy(data, 0, buffer, offset, read);
			return read;
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			byte[] data = new byte[count];
			Buffer.BlockCopy(buffer, offset, data, 0, count);
			stream.Write(data, count);
		}

		public override long Seek(long offset, SeekOrigin origin)
		{
			return stream.Seek(offset, origin);
		}

		public override void SetLength(long value)
		{
			throw new NotSupportedException();
		}

		public override void Flush()
		{
			stream.Commit();
		}

		protected override void Dispose(bool disposing)
		{
			if (stream != null)
			{
				stream.Commit();
				stream.Dispose();
				stream = null;
			}
			base.Dispose(disposing);
		}
	}
}

namespace InTheHand.Runtime.InteropServices.ComTypes
{
	/// <summary>Wrapper of the COM IStream interface (Read 12, Write 16, Seek 20, Commit 32).</summary>
	public class IStream : ComObject
	{
		internal int Read(byte[] buffer, int count)
		{
			return Call(12, buffer, count, 0);
		}

		internal void Write(byte[] buffer, int count)
		{
			Call(16, buffer, count, 0);
		}

		internal long Seek(long offset, SeekOrigin origin)
		{
			GCHandle position = GCHandle.Alloc(0L, GCHandleType.Pinned);
			try
			{
				ComMarshal.ThrowExceptionForHR(Invoke(20, offset, (int)origin, position));
				return (long)position.Target;
			}
			finally
			{
				position.Free();
			}
		}

		internal void Commit()
		{
			ComMarshal.ThrowExceptionForHR(Invoke(32, 0));
		}

		private int Call(int offset, byte[] buffer, int count, int done)
		{
			GCHandle data = GCHandle.Alloc(buffer, GCHandleType.Pinned);
			GCHandle cell = GCHandle.Alloc(done, GCHandleType.Pinned);
			try
			{
				ComMarshal.ThrowExceptionForHR(Invoke(offset, data, count, cell));
				return (int)cell.Target;
			}
			finally
			{
				data.Free();
				cell.Free();
			}
		}
	}
}
