/*
 * Wraps methods of a native PIM item object, calling each through ComObject.Invoke with a
 * fixed index.
 */
using System;
using System.Runtime.InteropServices;

using InTheHand.Runtime.InteropServices;
using InTheHand.WindowsCE;
using VarEnum = InTheHand.Runtime.InteropServices.VarEnum;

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

		public void Save()
		{
			ComMarshal.ThrowExceptionForHR(Invoke(20));
		}

		public void Delete()
		{
			ComMarshal.ThrowExceptionForHR(Invoke(24));
		}

		public void Display(IntPtr hwndParent)
		{
			// The window handle is passed as a 32-bit integer.
			Invoke(28, hwndParent.ToInt32());
		}

		public void get_Oid(out int poid)
		{
			poid = (int)PropertyGet(40, VarEnum.VT_I4);
		}

		public void get_DefaultItemType(out int polItem)
		{
			polItem = (int)PropertyGet(48, VarEnum.VT_I4);
		}
	}
}
