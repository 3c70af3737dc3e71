/*
 * Wraps native MAPI containers and folders. Each method calls Invoke with a fixed number and sends
 * the result through ComMarshal.ThrowExceptionForHR, and out pointers come back through pinned
 * GCHandle boxes that are freed in finally. IMAPIFolder opens its contents table in its
 * constructor and keeps it in contents, so Count, the indexer and Current all share that table's
 * row cursor. Moving or deleting a single message builds a one-entry native list in pinned byte
 * arrays and sends it through CopyMessages or DeleteMessages.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using InTheHand.Runtime;
using InTheHand.Runtime.InteropServices;
using InTheHand.WindowsMobile.PocketOutlook;

namespace InTheHand.MAPI
{
	internal class MapiContainer : IMAPIProp
	{
		internal MapiContainer(IntPtr ptr) : base(ptr) { }

		/// <summary>
		/// Gets an IMAPITable corresponding to the contents of this folder.
		/// </summary>
		/// <param name="ulFlags">Options for opening the table.</param>
		/// <exception cref="COMException">
		/// Thrown if a MAPI error occurs.
		/// </exception>
		internal void GetContentsTable(int ulFlags, out IntPtr lppTable)
		{
			// The boxed IntPtr.Zero is pinned so the native call has a fixed place to write the
			// table pointer; Target is read only after the HRESULT check, and the handle is freed
			// even when that check throws.
			GCHandle hTable = GCHandle.Alloc(IntPtr.Zero, GCHandleType.Pinned);
			try
			{
				int hr = this.Invoke(56, 0, hTable);
				ComMarshal.ThrowExceptionForHR(hr);
				// Returns the raw pointer; IMAPIFolder's constructor is what wraps it in an
				// IMAPITable.
				lppTable = (IntPtr)hTable.Target;
			}
			finally
			{
				hTable.Free();
			}
		}

		internal void GetHierarchyTable(int ulFlags, out IMAPITable lppTable)
		{
			GCHandle hTable = GCHandle.Alloc(IntPtr.Zero, GCHandleType.Pinned);
			try
			{
				int hr = this.Invoke(60, 0, hTable);
				ComMarshal.ThrowExceptionForHR(hr);
				lppTable = new IMAPITable((IntPtr)hTable.Target);
			}
			finally
			{
				hTable.Free();
			}
		}

		internal void OpenEntry(uint cbEntryID, byte[] lpEntryID, IntPtr lpInterface, 
			uint ulFlags, ref int lpulObjType, ref IntPtr lppUnk)
		{
			// The byte count sent is lpEntryID.Length, not cbEntryID; the object type and the
			// opened pointer come back through the two pinned boxes.
			GCHandle hEntryId = GCHandle.Alloc(lpEntryID, GCHandleType.Pinned);
			GCHandle hlpulObjType = GCHandle.Alloc(0, GCHandleType.Pinned);
			GCHandle hlppUnk = GCHandle.Alloc(IntPtr.Zero, GCHandleType.Pinned);
			try
			{
				int hr = this.Invoke(64, lpEntryID.Length,
					hEntryId, 0, 0, hlpulObjType, hlppUnk);
				ComMarshal.ThrowExceptionForHR(hr);
				// The ref arguments are overwritten only after a successful call, so a thrown
				// exception leaves the caller's values unchanged.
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

	internal class IMAPIFolder : MapiContainer
	{
		internal IMAPIFolder(IntPtr ptr) : base(ptr) 
		{
			IntPtr hContents;
			// Because the table is opened eagerly, construction throws if this call fails, and
			// every folder holds an open table until it is disposed.
			this.GetContentsTable(0, out hContents);
			this.contents = new IMAPITable(hContents);
		}

		internal IntPtr Handle { get { return this.pointer; } }

		protected override void Dispose(bool disposing)
		{
			// The table is released before base.Dispose, and the field is cleared so a second
			// Dispose skips it.
			if (contents != null)
			{
				contents.Dispose();
				contents = null;
			}
			base.Dispose(disposing);
		}

		#region Properties
		/// <summary>
		/// Shared cursor state: the indexer moves it, and Current reads wherever it was last left.
		/// </summary>
		internal IMAPITable contents;

		public Int32 Count
		{
			get
			{
				uint count;
				// The native count is a uint narrowed to int.
				this.contents.GetRowCount(0, out count);
				return (int)count;
			}
		}

		public byte[] this[Int32 index]
		{
			get
			{
				// Moves the table cursor by index through SeekRow; the cursor stays there, so
				// Current afterwards returns this same row.
				this.contents.SeekRow(0, index, 0);
				Row row = this.Current;
				// A null row becomes IndexOutOfRangeException; otherwise column 0 is cast to
				// byte[], which throws InvalidCastException if it holds another type.
				if (row != null)
					return (byte[])row[0].Value;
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

		internal void CreateMessage(int iid, int flags, out IntPtr pMessagePointer)
		{
			// Only flags and the pinned box reach the native call; the new message pointer is
			// returned raw for the caller to wrap.
			GCHandle hMessagePointer = GCHandle.Alloc(IntPtr.Zero, GCHandleType.Pinned);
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
		internal void MoveMessage(ItemId entryId, IMAPIFolder destFolder)
		{
			// Builds the native list by hand, with addresses stored as 4-byte values. binary is an
			// SBinary-style pair (count 16, then the address of the pinned entry ID), and
			// entryList is count 1 followed by the address of binary. Both arrays must stay pinned
			// until CopyMessages returns, because native code follows these raw addresses.
			GCHandle hEntryId = GCHandleHelper.Alloc(entryId.mapiId);
			byte[] binary = new byte[8];
			BitConverter.GetBytes(16).CopyTo(binary, 0);
			BitConverter.GetBytes(GCHandleHelper.AddrOfPinnedObject(hEntryId).ToInt32()).CopyTo(binary, 4);
			GCHandle hBinary = GCHandleHelper.Alloc(binary);
			byte[] entryList = new byte[16]; //length of this struct
			// Only the first 8 bytes are written; the remaining 8 stay zero.
			BitConverter.GetBytes(1).CopyTo(entryList, 0);
			BitConverter.GetBytes(GCHandleHelper.AddrOfPinnedObject(hBinary).ToInt32()).CopyTo(entryList, 4);
			try
			{
				this.CopyMessages(entryList, 0, destFolder, 0, 0, 1);
			}
			finally
			{
				// The list is unpinned before the entry ID it points to, and both are unpinned
				// even if CopyMessages throws.
				hBinary.Free();
				hEntryId.Free();
			}
		}

		internal void CopyMessages(byte[] lpMsgList, int lpInterface, IMAPIFolder lpDestFolder, 
			int ulUIParam, int lpProgress, int ulFlags)
		{
			// Of the parameters, only the list, lpDestFolder.Handle and ulFlags reach the native
			// call; the wrapper is disposed even when the call fails.
			ByRefWrapper msgID = new ByRefWrapper(lpMsgList);
			try
			{
				int hr = this.Invoke(80, msgID, 0, lpDestFolder.Handle, 0, 0, ulFlags);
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
			// Builds the same one-entry list as MoveMessage and hands it to DeleteMessages.
			GCHandle hEntryId = GCHandleHelper.Alloc(entryId.mapiId);
			byte[] binary = new byte[8];
			BitConverter.GetBytes(16).CopyTo(binary, 0);
			BitConverter.GetBytes(GCHandleHelper.AddrOfPinnedObject(hEntryId).ToInt32()).CopyTo(binary, 4);
			GCHandle hBinary = GCHandleHelper.Alloc(binary);
			byte[] entryList = new byte[16]; //length of this struct
			BitConverter.GetBytes(1).CopyTo(entryList, 0);
			BitConverter.GetBytes(GCHandleHelper.AddrOfPinnedObject(hBinary).ToInt32()).CopyTo(entryList, 4);
			try
			{
				DeleteMessages(entryList, 0, 0, 0);
			}
			finally
			{
				hBinary.Free();
				hEntryId.Free();
			}
		}

		/// <summary>
		/// Delete multiple messages from the folder.
		/// </summary>
		/// <param name="lpMsgList">An array of messages to delete.</param>
		/// <param name="ulUIParam"></param>
		/// <param name="lpProgress"></param>
		/// <param name="ulFlags"></param>
		internal void DeleteMessages(byte[] lpMsgList, int ulUIParam, int lpProgress, int ulFlags)
		{
			// Only the list reaches the native call; the other three arguments are sent as zeros.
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

		internal void CreateFolder(int ulFolderType, string lpszFolderName, int lpszFolderComment,
			int lpInterface, uint ulFlags, out IMAPIFolder lppFolder)
		{
			GCHandle hFolder = GCHandle.Alloc(IntPtr.Zero, GCHandleType.Pinned);
			try
			{
				int hr = this.Invoke(88, ulFolderType, lpszFolderName, lpszFolderComment, lpInterface, ulFlags, hFolder);
				ComMarshal.ThrowExceptionForHR(hr);
				// Wrapping the pointer runs the IMAPIFolder constructor, so the new folder's
				// contents table is opened here too and can throw.
				lppFolder = new IMAPIFolder((IntPtr)hFolder.Target);
			}
			finally
			{
				hFolder.Free();
			}
		}

		internal void DeleteFolder(int cbEntryID, byte[] lpEntryID, int ulUIParam, int lpProgress, int ulFlags)
		{
			GCHandle hEntryId = GCHandle.Alloc(lpEntryID, GCHandleType.Pinned);
			try
			{
				// Unlike OpenEntry, the byte count comes from the caller's cbEntryID, and
				// ulUIParam, lpProgress and ulFlags are passed through.
				int hr = this.Invoke(96, cbEntryID, hEntryId, ulUIParam, lpProgress, ulFlags);
				ComMarshal.ThrowExceptionForHR(hr);
			}
			finally
			{
				hEntryId.Free();
			}
		}
		#endregion
	}
}
