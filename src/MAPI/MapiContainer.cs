using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using InTheHand.IO;
using InTheHand.Runtime;
using InTheHand.Runtime.InteropServices;
using InTheHand.WindowsMobile.PocketOutlook;

namespace InTheHand.Mapi
{
	internal class MapiContainer : MapiProp
	{
		internal MapiContainer(IntPtr ptr) : base(ptr) { }

		/// <summary>
		/// Gets an IMAPITable corresponding to the contents of this folder.
		/// </summary>
		/// <param name="ulFlags">Options for opening the table.</param>
		/// <exception cref="COMException">
		/// Thrown if a MAPI error occurs.
		/// </exception>
		internal void GetContentsTable(UInt32 ulFlags, ref IntPtr lppTable)
		{
			GCHandle hTable = GCHandle.Alloc(IntPtr.Zero, GCHandleType.Pinned);
			try
			{
				int hr = this.Invoke(56, 0, hTable);
				ComMarshal.ThrowExceptionForHR(hr);
				lppTable = (IntPtr)hTable.Target;
			}
			finally
			{
				hTable.Free();
			}
		}

		internal void GetHierarchyTable(uint ulFlags, ref IntPtr lppTable)
		{
			GCHandle hTable = GCHandle.Alloc(IntPtr.Zero, GCHandleType.Pinned);
			try
			{
				int hr = this.Invoke(60, 0, hTable);
				ComMarshal.ThrowExceptionForHR(hr);
				lppTable = (IntPtr)hTable.Target;
			}
			finally
			{
				hTable.Free();
			}
		}

		internal void OpenEntry(uint cbEntryID, byte[] lpEntryID, IntPtr lpInterface, 
			uint ulFlags, ref int lpulObjType, ref IntPtr lppUnk)
		{
			GCHandle hEntryId = GCHandle.Alloc(lpEntryID, GCHandleType.Pinned);
			GCHandle hlpulObjType = GCHandle.Alloc(0, GCHandleType.Pinned);
			GCHandle hlppUnk = GCHandle.Alloc(IntPtr.Zero, GCHandleType.Pinned);
			try
			{
				int hr = this.Invoke(64, lpEntryID.Length,
					hEntryId, 0, 0, hlpulObjType, hlppUnk);
				ComMarshal.ThrowExceptionForHR(hr);
				lpulObjType = (int)hlpulObjType.Target;
				lppUnk = (IntPtr)hlppUnk.Target;
			}
			finally
			{
				hEntryId.Free();
				hlpulObjType.Free();
				hlppUnk.Free();
			}
		}
	}

	internal class MapiFolder : MapiContainer
	{
		internal MapiFolder(IntPtr ptr) : base(ptr) 
		{
			IntPtr hContents = IntPtr.Zero;
			this.GetContentsTable(0, ref hContents);
			this.contents = new MapiTable(hContents);
		}

		internal IntPtr Handle { get { return this.pointer; } }

		protected override void Dispose(bool disposing)
		{
			if (contents != null)
			{
				contents.Dispose();
				contents = null;
			}
			base.Dispose(disposing);
		}

		#region Properties
		internal MapiTable contents;

		public Int32 Count
		{
			get { return this.contents.Count; }
		}

		public byte[] this[Int32 index]
		{
			get
			{
				if (this.contents.SeekRow(index))
					return (byte[])this.Current[0].Value;
				throw new IndexOutOfRangeException("Index not in MailFolder");
			}
		}

		internal Row Current
		{
			get
			{
				return this.contents.GetCurrentRow();
			}
		}
		#endregion

		#region Methods

		internal void CreateMessage(IntPtr iid, int flags, ref IntPtr pMessagePointer)
		{
			GCHandle hMessagePointer = GCHandle.Alloc(pMessagePointer, GCHandleType.Pinned);
			try
			{
				int hr = this.Invoke(76, IntPtr.Zero, flags, hMessagePointer);
				ComMarshal.ThrowExceptionForHR(hr);
				pMessagePointer = (IntPtr)hMessagePointer.Target;
			}
			finally
			{
				hMessagePointer.Free();
			}
		}

		/// <summary>
		/// Move an existing message from one folder to another.
		/// </summary>
		/// <param name="entryId">EntryID of message to move.</param>
		/// <param name="destFolder">Folder to move to.</param>
		/// <example>
		/// <code><p>
		/// OutlookSession session = new OutlookSession();
		/// MailFolder inbox = session.Inbox;
		/// MailFolder deleteditems = session.DeletedItems;
		/// ItemId id = inbox[0];
		/// inbox.MoveMessage(id, deleteditems);
		/// </p></code>
		/// </example>
		internal void MoveMessage(ItemId entryId, MapiFolder destFolder)
		{
			GCHandle hBinary = GCHandleHelper.Alloc(entryId.mapiId);
			byte[] bah = new byte[8];
			BitConverter.GetBytes(16).CopyTo(bah, 0);
			BitConverter.GetBytes(GCHandleHelper.AddrOfPinnedObject(hBinary).ToInt32()).CopyTo(bah, 4);
			GCHandle hMapiBinaryArray = GCHandleHelper.Alloc(bah);
			byte[] whole = new byte[16]; //length of this struct
			BitConverter.GetBytes(1).CopyTo(whole, 0);
			BitConverter.GetBytes(GCHandleHelper.AddrOfPinnedObject(hMapiBinaryArray).ToInt32()).CopyTo(whole, 4);
			try
			{
				this.CopyMessages(whole, IntPtr.Zero, destFolder.pointer, 0, IntPtr.Zero, 1);
			}
			finally
			{
				hMapiBinaryArray.Free();
				hBinary.Free();
			}
		}

		internal void CopyMessages(byte[] lpMsgList, IntPtr lpInterface, IntPtr lpDestFolder, 
			int ulUIParam, IntPtr lpProgress, int ulFlags)
		{
			ByRefWrapper msgID = new ByRefWrapper(lpMsgList);
			try
			{
				int hr = this.Invoke(80, msgID, 0, lpDestFolder, 0, 0, ulFlags);
				ComMarshal.ThrowExceptionForHR(hr);
			}
			finally
			{
				msgID.Dispose();
			}
		}

		/// <summary>
		/// Delete a single message from the folder.
		/// </summary>
		/// <param name="entryId">EntryID of the message to delete.</param>
		/// <example>
		/// <code><p>
		/// OutlookSession session = new OutlookSession();
		/// MailFolder inbox = session.Inbox;
		/// inbox.DeleteMessage(inbox[0]);
		/// </p></code>
		/// </example>
		internal void DeleteMessage(ItemId entryId)
		{
			GCHandle hBinary = GCHandleHelper.Alloc(entryId.mapiId);
			byte[] bah = new byte[8];
			BitConverter.GetBytes(16).CopyTo(bah, 0);
			BitConverter.GetBytes(GCHandleHelper.AddrOfPinnedObject(hBinary).ToInt32()).CopyTo(bah, 4);
			GCHandle hMapiBinaryArray = GCHandleHelper.Alloc(bah);
			byte[] whole = new byte[16]; //length of this struct
			BitConverter.GetBytes(1).CopyTo(whole, 0);
			BitConverter.GetBytes(GCHandleHelper.AddrOfPinnedObject(hMapiBinaryArray).ToInt32()).CopyTo(whole, 4);
			try
			{
				DeleteMessages(whole, 0, IntPtr.Zero, 0);
			}
			finally
			{
				hMapiBinaryArray.Free();
				hBinary.Free();
			}
		}

		/// <summary>
		/// Delete multiple messages from the folder.
		/// </summary>
		/// <param name="lpMsgList">An array of messages to delete.</param>
		/// <param name="ulUIParam"></param>
		/// <param name="lpProgress"></param>
		/// <param name="ulFlags"></param>
		internal void DeleteMessages(byte[] lpMsgList, int ulUIParam, IntPtr lpProgress, int ulFlags)
		{
			ByRefWrapper msgID = new ByRefWrapper(lpMsgList);
			try
			{
				int hr = this.Invoke(84, msgID, 0, 0, 0);
				ComMarshal.ThrowExceptionForHR(hr);
			}
			finally
			{
				msgID.Dispose();
			}
		}
		#endregion
	}
}
