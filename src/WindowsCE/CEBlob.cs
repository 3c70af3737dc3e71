/*
 * Pairs a byte count with a pointer to unmanaged bytes, and converts between that pair, native
 * memory and managed byte arrays.
 */
using System;
using System.Runtime.InteropServices;
using InTheHand.Runtime.InteropServices;

namespace InTheHand.WindowsCE
{
    struct CEBlob
    {
        internal Int32 dwCount;
        internal IntPtr lpByte;

        /// <summary>
        /// Zeroing both fields makes a second Free on this value do nothing, but other copies of
        /// the struct still hold the old pointer.
        /// </summary>
        public void Free()
        {
            if (this.lpByte != IntPtr.Zero)
            {
                Marshal2.FreeHGlobal(this.lpByte);

                this.lpByte = IntPtr.Zero;
                this.dwCount = 0;
            }
        }

        public static CEBlob FromHGlobal(IntPtr ptr)
        {
            CEBlob ceb = new CEBlob();

            // Reads the count at byte 0 and the pointer at byte 4, without copying the bytes they
            // describe.
            ceb.dwCount = Marshal.ReadInt32(ptr, 0);
            ceb.lpByte = Marshal2.ReadIntPtr(ptr, 4);

            return ceb;
        }

		public static CEBlob FromByteArray(byte[] bytes)
		{
			CEBlob ceb = new CEBlob();
			ceb.dwCount = bytes.Length;
			
			if (ceb.dwCount > 0)
			{
				ceb.lpByte = Marshal2.AllocHGlobal(ceb.dwCount);
				
				Marshal.Copy(bytes, 0, ceb.lpByte, bytes.Length);
			}

			return ceb;
		}
		
		public byte[] ToByteArray()
		{
			byte[] bytes = new byte[this.dwCount];

			if (this.dwCount > 0)
			{	
				Marshal.Copy(this.lpByte, bytes, 0, this.dwCount);
			}
			
			return bytes;
		}
	}
}
