/*
 * Sets the folder type to infrared, then forwards item additions (item type plus native item
 * handle) and the send request to the native folder, throwing on a failed HRESULT.
 */
using System;
using InTheHand.Runtime.InteropServices;
using InTheHand.Runtime;

namespace InTheHand.WindowsMobile.PocketOutlook
{
	public class InfraredFolder : Folder
	{
		internal InfraredFolder(IntPtr ptr) : base(ptr)
		{
			folderType = Folders.Infrared;
		}

		public void AddItemToInfraredFolder(ItemType type, PimItem item)
		{
			int hr = this.Invoke(40, (int)type, item.Handle);
			ComMarshal.ThrowExceptionForHR(hr);
		}

		public void SendToInfrared()
		{
			int hr = this.Invoke(44);
			ComMarshal.ThrowExceptionForHR(hr);
		}
	}
}
