/*
 * Wraps a native MAPI message. Attachment and recipient tables and attachment pointers are
 * returned raw, the body is read and written as a UTF-16 stream, and SubmitMessage hands the
 * message on. Each call goes through Invoke with a fixed number, and out values come back through
 * pinned GCHandle boxes freed in finally. Every Invoke result except GetRecipientTable's goes
 * through ComMarshal.ThrowExceptionForHR.
 */
using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;
using InTheHand.Runtime.InteropServices;
using InTheHand.Runtime;
using InTheHand.Runtime.InteropServices.ComTypes;
using InTheHand.WindowsMobile.PocketOutlook;

namespace InTheHand.MAPI
{
	internal class IMessage : IMAPIProp
	{
		internal IMessage(IntPtr ptr)
			: base(ptr)
		{ }

		#region Attachments
		internal void GetAttachmentTable(int flags, out IntPtr table)
		{
			GCHandle hTable = GCHandle.Alloc(IntPtr.Zero, GCHandleType.Pinned);
			try
			{
				int hr = this.Invoke(56, 0, hTable);
				ComMarshal.ThrowExceptionForHR(hr);
				// Handed back raw; wrapping the table is left to the caller.
				table = (IntPtr)hTable.Target;
			}
			finally
			{
				hTable.Free();
			}
		}

		internal void OpenAttach(int ulAttachmentNum, IntPtr lpInterface, int ulFlags, out IntPtr lppAttach)
		{
			GCHandle hlppAttach = GCHandle.Alloc(IntPtr.Zero, GCHandleType.Pinned);
			try
			{
				int hr = this.Invoke(60, ulAttachmentNum,
					IntPtr.Zero, 0, hlppAttach);
				ComMarshal.ThrowExceptionForHR(hr);
				// Assigned only after the HRESULT check succeeds.
				lppAttach = (IntPtr)hlppAttach.Target;
			}
			finally
			{
				hlppAttach.Free();
			}
		}

		internal void CreateAttach(int lpInterface, int ulFlags, out int lpulAttachmentNum, out IntPtr lppAttach)
		{
			GCHandle hlpulAttachmentNum = GCHandle.Alloc(0, GCHandleType.Pinned);
			GCHandle hlppAttach = GCHandle.Alloc(IntPtr.Zero, GCHandleType.Pinned);
			try
			{
				int hr = this.Invoke(64, 0, 0, hlpulAttachmentNum, hlppAttach);
				ComMarshal.ThrowExceptionForHR(hr);
				// The attachment number comes back alongside the pointer, and it can later be
				// passed as ulAttachmentNum to OpenAttach or DeleteAttach.
				lpulAttachmentNum = (int)hlpulAttachmentNum.Target;
				lppAttach = (IntPtr)hlppAttach.Target;
			}
			finally
			{
				hlpulAttachmentNum.Free();
				hlppAttach.Free();
			}
		}

		internal void DeleteAttach(int ulAttachmentNum, int ulUIParam, int lpProgress, int ulFlags)
		{
			int hr = this.Invoke(68, ulAttachmentNum, 0, 0, 0);
			ComMarshal.ThrowExceptionForHR(hr);
		}

		#endregion

		internal int GetRecipientTable(int ulFlags, out IntPtr lppTable)
		{
			// Returns the HRESULT instead of throwing, so callers must check it; on failure
			// lppTable is whatever the box holds, which is IntPtr.Zero unless the call wrote to
			// it.
			GCHandle hlppTable = InTheHand.Runtime.InteropServices.GCHandleHelper.Alloc(IntPtr.Zero);
			try
			{
				int hr = this.Invoke(72, ulFlags, hlppTable);
				lppTable = (IntPtr)hlppTable.Target;
				return hr;
			}
			finally
			{
				hlppTable.Free();
			}
		}

		internal void ModifyRecipients(int ulFlags, IntPtr lpMods)
		{
			// lpMods goes to the native call as-is, so the caller builds that native memory.
			int hr = this.Invoke(76, ulFlags, lpMods);
			ComMarshal.ThrowExceptionForHR(hr);
		}

		/// <summary>
		/// Retrieves the body of the message.
		/// </summary>
		/// <returns>String containing the body of the message.</returns>
		/// <exception cref="COMException">
		/// Thrown if a MAPI error occurs.
		/// </exception>
		internal string GetMessageBody()
		{
			IntPtr pStream;
			// OpenProperty lets MAPI_E.NOT_FOUND through without throwing, so a message without a
			// body is not rejected at this step.
			this.OpenProperty((uint)MessageProperty.Body, 0, 0, 1, out pStream);
			Stream ss = new ComStream((IStream)Marshal2.GetTypedObjectForIUnknown(pStream, typeof(IStream)));
			// Encoding.Unicode decodes UTF-16 little-endian, and closing the reader in finally
			// also closes the ComStream beneath it.
			StreamReader sr = new StreamReader(ss, System.Text.Encoding.Unicode);
			try
			{
				string result = sr.ReadToEnd();
				return result;
			}
			finally
			{
				sr.Close();
			}
		}

		/// <summary>
		/// Writes the body of the message.
		/// </summary>
		/// <param name="value">The text to write to the body.</param>
		internal void SetMessageBody(string value)
		{
			IntPtr pStream;
			this.OpenProperty((uint)MessageProperty.Body, 0, 0, 3, out pStream);
			Stream ss = new ComStream((IStream)Marshal2.GetTypedObjectForIUnknown(pStream, typeof(IStream)));
			try
			{
				// GetBytes adds no byte order mark or terminator: "Hi" becomes the four bytes 48
				// 00 69 00, written from offset 0.
				byte[] data = System.Text.Encoding.Unicode.GetBytes(value);
				ss.Write(data, 0, data.Length);
			}
			finally
			{
				ss.Close();
			}
		}

		/// <summary>
		/// Submits the message to its transport provider for delivery.
		/// </summary>
		/// <param name="flags">One of: SendFlags.SaveSentText, SendFlags.ClearReadflag, SendFlags.DeferredDeliveryBit, SendFlags.ClearRecipientsList, SendFlags.SendReceiptRequest.</param>
		/// <exception cref="COMException">
		/// Thrown if a MAPI error occurs.
		/// </exception>
		public void SubmitMessage(int flags)
		{
			int hr = this.Invoke(80, flags);
			ComMarshal.ThrowExceptionForHR(hr);
		}
	}
}
