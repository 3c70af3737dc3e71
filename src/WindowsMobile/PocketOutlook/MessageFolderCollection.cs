using System;
using System.Runtime.InteropServices;
using InTheHand.Runtime.InteropServices;
using InTheHand.MAPI;
using InTheHand.Win32;
#if COREDLL

#else
using Microsoft.WindowsCE.Forms;
#endif

namespace InTheHand.WindowsMobile.PocketOutlook
{
	/// <summary>
	/// Provides methods to create, delete or modify a collection of mail folders. 
	/// </summary>
	public class MessageFolderCollection
	{
		internal Account account;
		internal MessageFolder parentFolder;
		internal IMAPIFolder folder;
		internal IMAPITable table;

		internal MessageFolderCollection(Account account)
		{
			this.account = account;
			byte[] foldID = (byte[])MAPIUtilities.GetSingleProperty(account.store, (uint)AccountProperty.IpmSubtreeEntryID);
			IntPtr folderPtr = IntPtr.Zero;
			MAPIUtilities.MessageStore.session.OpenEntry(foldID.Length, foldID, 0, 0, out int objectType, out folderPtr);
			folder = (IMAPIFolder)Marshal2.GetTypedObjectForIUnknown(folderPtr, typeof(IMAPIFolder));
		}

		internal void GetTable()
		{
			ReleaseTable();
			folder.GetHierarchyTable(0, out table);
			uint[] colsToSet = new uint[]{1, (uint)MessageProperty.EntryID};
			table.SetColumns(colsToSet, 0);
		}

		internal void ReleaseTable()
		{
			if (table != null)
			{
				Marshal2.ReleaseComObject(table);
				table = null;
			}
		}

		internal MessageFolderCollection(Account account, MessageFolder parentFolder)
		{
			this.account = account;
			this.folder = parentFolder.folder;
		}

		internal IMAPIFolder GetFolder(int index)
		{
			GetTable();
			if (table != null)
			{
				table.SeekRow(0, index, 0);
				PropertyValue[] props = MAPIUtilities.GetSingleRow(table);
				IntPtr propPtr;
				MAPIUtilities.MessageStore.session.OpenEntry(((byte[])props[0].Value).Length, (byte[])props[0].Value, 0, 0, out _, out propPtr);
				ReleaseTable();
				return (IMAPIFolder) Marshal2.GetTypedObjectForIUnknown(propPtr, typeof(IMAPIFolder));
			}
			return null;
		}

		internal void DeleteFolder(ItemId folderid)
		{
			folder.DeleteFolder(folderid.mapiId.Length, folderid.mapiId, 0, 0, 5);
		}
	}
}
