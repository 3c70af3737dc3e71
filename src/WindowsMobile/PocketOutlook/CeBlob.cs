/*
 * Holds a byte count and a pointer to unmanaged bytes in the 8-byte count-then-pointer layout of a
 * native blob. The byte-array constructor copies data out, ToHLocal and FromHLocal pack and unpack
 * that layout, and Data copies the bytes back; the caller owns the 8-byte block ToHLocal returns.
 */
using System.Runtime.InteropServices;
using System;
using InTheHand.Runtime.InteropServices; 

namespace InTheHand.WindowsMobile.PocketOutlook
{
	internal class CeBlob : IDisposable
	{
		public Int32 dwCount;
		public IntPtr lpByte;

		public CeBlob()
		{
			dwCount = 0;
			lpByte = IntPtr.Zero;
		}

        public IntPtr ToHLocal()
		{
			IntPtr hGlobal = ComMarshal.AllocHGlobal(8);
			Marshal.WriteInt32(hGlobal, dwCount);
			// The pointer is stored as 32 bits at offset 4, so the layout assumes 32-bit pointers.
			Marshal.WriteInt32(hGlobal, 4, lpByte.ToInt32());
			return hGlobal;
		}

        public static implicit operator IntPtr(CeBlob b)
        {
            return b.ToHLocal();
        }

        public static CeBlob FromHLocal(IntPtr p)
        {
            CeBlob blob = new CeBlob();
            blob.dwCount = Marshal.ReadInt32(p, 0);
            // The bytes stay with their owner: the new blob frees only its own copy of them.
            blob.lpByte = (IntPtr)Marshal.ReadInt32(p, 4);
            byte[] data = blob.Data;
            blob.lpByte = IntPtr.Zero;
            return new CeBlob(data);
        }

        public static implicit operator CeBlob(IntPtr p)
        {
            return FromHLocal(p);
        }

        public CeBlob(byte[] byteArray)
		{
			this.dwCount = byteArray.Length;
            this.lpByte = ComMarshal.AllocHGlobal(this.dwCount);
			for (int i = 0; i < this.dwCount; i++)
			{
                Marshal.WriteByte(this.lpByte, i, byteArray[i]);
			}

		}

		#region IDisposable
		public void Dispose()
		{
            // Zeroing lpByte makes a second call, such as the finalizer after an explicit Dispose,
            // do nothing.
            if (lpByte != IntPtr.Zero)
            {
                ComMarshal.FreeHGlobal(lpByte);
                lpByte = IntPtr.Zero;
            }
	    }

	    ~CeBlob()
		{
		    Dispose();
		}
		#endregion
        
        public byte[] Data {
            get {
                // When dwCount is 0, this returns an empty array without reading lpByte.
                byte[] rv = new byte[dwCount];
                for (int i = 0; i < rv.Length; i++) {
                    rv[i] = Marshal.ReadByte(lpByte, i);
                }
                return rv;
            }
        }
    }
}
