/*
 * Wraps three methods of a native PIM item object, calling each through ComObject.Invoke with a
 * fixed index.
 */
using System;
using System.Drawing.Text;
using System.Runtime.InteropServices;

using InTheHand.Runtime.InteropServices;
using InTheHand.WindowsCE;

namespace InTheHand.PimStore
{
	internal class IItem : ComObject
	{
		public void GetProps(uint[] rgPropID, uint ulFlags, ushort cProps, out IntPtr prgVals, out int pcbBuffer, IntPtr hHeap)
		{
			// The id array and the two out values are passed as handles. After the call their
			// Target values are read back as the outputs.
			GCHandle gcPropIDArray = GCHandleHelper.Alloc(rgPropID);
			GCHandle gcPrgVals = GCHandleHelper.Alloc(IntPtr.Zero);
			GCHandle gcPcbBuffer = GCHandleHelper.Alloc(0);
			try
			{
				Invoke(12, gcPropIDArray, ulFlags, cProps, gcPrgVals, gcPcbBuffer, hHeap);

				prgVals = (IntPtr)gcPrgVals.Target;
				pcbBuffer = (int)gcPcbBuffer.Target;
			}
			finally
			{
				// The handles are freed in the finally block, even if Invoke throws.
				gcPropIDArray.Free();
				gcPrgVals.Free();
				gcPcbBuffer.Free();
			}
		}

		public void SetProps(uint ulFlags, ushort cProps, IntPtr rgVals)
		{
			Invoke(16, ulFlags, cProps, rgVals);
		}

		public void Display(IntPtr hwndParent)
		{
			// The window handle is passed as a 32-bit integer.
			Invoke(28, hwndParent.ToInt32());
		}
	}
}
