/*
 * Base for message folders: wraps a MAPI folder, its contents table opened in the constructor, and
 * the account it belongs to. Count reads the row count of that table, while ItemId and Name read
 * or write the folder's entry id and display name on each access. Dispose, called directly or from
 * the finalizer, releases both COM objects unless the message store is already disposed. It clears
 * the fields in either case, so a second call does nothing.
 */
using System;
using InTheHand.Runtime.InteropServices;

using InTheHand.MAPI;

namespace InTheHand.WindowsMobile.PocketOutlook
{
    /// <summary>
    /// Base class for folders which contain messages ie. Email, SMS, etc.
    /// </summary>
    public abstract class MessageFolder : IDisposable
    {
        internal Account account;
        internal IMAPIFolder folder;
        internal IMAPITable contents;

        public ItemId ItemId
        {
            // Builds a new ItemId from the folder's entry id on every call.
            get { return new ItemId((byte[])MAPIUtilities.GetSingleProperty(folder, (uint)MessageProperty.EntryID)); }
        }

        public string Name
        {
            get { return (string)MAPIUtilities.GetSingleProperty(folder, (uint)MessageProperty.DisplayName); }
            set { MAPIUtilities.SetSingleProperty(folder, (uint)MessageProperty.DisplayName, value); }
        }

        internal MessageFolder(Account parentAccount, IMAPIFolder folder)
        {
            this.folder = folder; 
            // The contents table is opened once here and reused by Count until disposal.
            folder.GetContentsTable(0, out IntPtr ppmapiTable); 
            this.contents = (IMAPITable)InTheHand.Runtime.InteropServices.Marshal2.GetTypedObjectForIUnknown(ppmapiTable, typeof(IMAPITable));
            account = parentAccount;
        }

        #region IDisposable Members
        
        /// <summary>
        /// Releases the folder and its contents table
        /// </summary>
        /// <param name="disposing">whether or not we are explicitly disposing</param>
        protected virtual void Dispose(bool disposing)
        {
            if (this.folder != null)
            {
                // When the message store is already disposed, the objects are only dropped, not
                // released.
                if (!MAPIUtilities.MessageStore.IsDisposed)
                    InTheHand.Runtime.InteropServices.Marshal2.ReleaseComObject(this.folder);
                this.folder = null;
            }
            if (this.contents != null)
            {
                if (!MAPIUtilities.MessageStore.IsDisposed)
                    InTheHand.Runtime.InteropServices.Marshal2.ReleaseComObject(this.contents);
                this.contents = null;
            }
        }


        public int Count
        {
            get
            {
                this.contents.GetRowCount(0, out uint count); 
                return Convert.ToInt32(count);
            }
        }


        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        ~MessageFolder()
        {
            this.Dispose(false);
        }

        

        #endregion
    }
}
