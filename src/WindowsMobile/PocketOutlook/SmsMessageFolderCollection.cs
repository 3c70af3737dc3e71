/*
 * Lists, looks up, creates and removes SMS message folders under an account or a parent folder,
 * returning SmsMessageFolder wrappers around IMAPIFolder objects. Enumeration, the name indexer,
 * CopyTo and one path of Count all go through SmsMessageFolderCollectionEnumerator. The enumerator
 * opens the collection's table, reads one row at a time, and opens each row's entry id through the
 * MAPIUtilities message store session. The base collection's table field is shared state: the
 * enumerator's Reset releases and reopens it, and Count releases it after counting.
 */
using System;
using System.Collections;
using InTheHand;
using InTheHand.Runtime.InteropServices;
using InTheHand.MAPI;

namespace InTheHand.WindowsMobile.PocketOutlook
{
    /// <summary>
    /// Represents a collection of SMS Message Folders.
    /// </summary>
    public class SmsMessageFolderCollection : MessageFolderCollection, ICollection, IEnumerable
    {
        internal SmsMessageFolderCollection (SmsAccount account)
            : base(account)
        {
        }

        internal SmsMessageFolderCollection (SmsAccount account, SmsMessageFolder parentFolder)
            : base(account, parentFolder)
        {
        }

        /// <summary>
        /// Gets the SMS folder at the specified index.
        /// </summary>
        /// <param name="index"></param>
        /// <returns></returns>
        public new SmsMessageFolder this[int index]
        {
            get 
            {
                IMAPIFolder msgFolder = this.GetFolder(index);

                // A null from GetFolder is passed on as null.
                if (msgFolder != null)
                {
                    return (new SmsMessageFolder((SmsAccount)this.account, msgFolder));
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Gets the SMS folder with the specified name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public new SmsMessageFolder this[string name]
        {
            get
            {
                // Scans in table order and returns the first exact, case-sensitive match, so when
                // names repeat the later folders cannot be reached here; every folder before the
                // match is opened along the way.
                foreach (SmsMessageFolder msgFolder in this)
                {
                    if (msgFolder.Name == name)
                        return msgFolder;
                }

                return null;
            }
        }

        /// <summary>
        /// Creates a new SMS folder with the specified name.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public new SmsMessageFolder AddNew (string name)
        {
            IMAPIFolder msgFolder;
            // MAPI_UNICODE marks the name as a Unicode string, and the new folder is created under
            // this collection's folder.
            this.folder.CreateFolder(0, name, 0, 0, NativeMethods.MAPI_UNICODE, out msgFolder);

            if (msgFolder != null)
                return (new SmsMessageFolder((SmsAccount)this.account, msgFolder));
            else
                return null;
        }

        /// <summary>
        /// Removes the specified folder
        /// </summary>
        /// <param name="subfolder"></param>
        public void Remove (SmsMessageFolder subfolder)
        {
            this.DeleteFolder(subfolder.ItemId);
        }

        /// <summary>
        /// Removes the SMS folder at the specified index.
        /// </summary>
        /// <param name="index"></param>
        public new void RemoveAt(int index)
        {
            // An index with no folder makes this[index] return null, and reading ItemId then
            // throws NullReferenceException.
            this.DeleteFolder(this[index].ItemId);
        }

        #region ICollection implementation

        /// <summary>
        /// Indicates whether this instance is synced.
        /// </summary>
        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the SMS folder collection count.
        /// </summary>
        public int Count
        {
            get
            {
                int n = 0;

                // Off the IsMagneto path the count costs one OpenEntry per folder, because
                // enumeration opens each folder; on that path the table's row count is used
                // directly.
                if (!Utilities.IsMagneto)
                {
                    foreach (SmsMessageFolder msgFolder in this)
                    {
                        n++;
                    }
                }
                else
                {
                    uint rowCount;

                    if (table == null)
                    {
                        this.GetTable();
                    }

                    table.GetRowCount(0, out rowCount);

                    // Convert.ToInt32 throws OverflowException only when the row count is above
                    // int.MaxValue.
                    n = Convert.ToInt32(rowCount);

                    this.ReleaseTable();
                }

                return n;
            }
        }

        /// <summary>
        /// Copies this instance to the specified array.
        /// </summary>
        /// <param name="array"></param>
        /// <param name="index"></param>
        void ICollection.CopyTo(System.Array array, int index)
        {
            int i = index;

            // Writes from index onward with no length check, so an array that is too short makes
            // SetValue throw.
            foreach (SmsMessageFolder msgFolder in this)
            {
                array.SetValue(msgFolder, i);
                i++;
            }
        }

        /// <summary>
        /// Gets the sync root.
        /// </summary>
        object ICollection.SyncRoot
        {
            get { return null; }
        }
#endregion

#region IEnumerable Members

        /// <summary>
        /// Gets an enumerator that enumerates this collection.
        /// </summary>
        /// <returns></returns>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return new SmsMessageFolderCollectionEnumerator(this);
        }

#endregion

        internal class SmsMessageFolderCollectionEnumerator : IEnumerator
        {
            private SmsMessageFolderCollection mCollection;
            private SmsMessageFolder current = null;   

            internal SmsMessageFolderCollectionEnumerator(SmsMessageFolderCollection collection)
            {
                this.mCollection = collection;
                // Calling Reset in the constructor gets the table ready before the first MoveNext.
                Reset();
            }

            public void Reset()
            {
                if (mCollection != null)
                {
                    if (mCollection.table != null)
                        mCollection.ReleaseTable();

                    mCollection.GetTable();
                }
            }

            public object Current
            {
                // Null before the first successful MoveNext; after the last row it still holds the
                // last folder.
                get { return current; }
            }

            public bool MoveNext()
            {
                if (mCollection != null)
                {    
                    PropertyValue[] values = MAPIUtilities.GetSingleRow(mCollection.table);

                    // An empty row array marks the end of the table.
                    if (values.Length < 1)
                        return false;
                    
                    int objectType = 0;
                    IntPtr instance;

                    // The first column of each row must hold the entry id as a byte array,
                    // otherwise this cast throws.
                    byte[] eid = (byte[])values[0].Value;

                    // Opens through MAPIUtilities.MessageStore.session, not through the
                    // collection's own account.
                    MAPIUtilities.MessageStore.session.OpenEntry(eid.Length, eid, 0, 0, out objectType, out instance);

                    IMAPIFolder msgFolder = (IMAPIFolder)Marshal2.GetTypedObjectForIUnknown(instance, typeof(IMAPIFolder));

                    this.current = new SmsMessageFolder((SmsAccount)mCollection.account, msgFolder);

                    return true;
                }

                return false;
            }
        }
    }
}
