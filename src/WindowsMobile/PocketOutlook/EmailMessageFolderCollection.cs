/*
 * Lists the subfolders of an email account or folder by reading a MAPI table one row at a time and
 * opening each row's entry id as an EmailMessageFolder. The table belongs to the collection, not
 * the enumerator, so the name indexer, Count, CopyTo and any foreach all move the same cursor.
 * Each enumeration first releases and reacquires the table through Reset. Every access builds a
 * new EmailMessageFolder wrapper for the folder it finds.
 */
using System;
using System.Collections;
using InTheHand.MAPI;

namespace InTheHand.WindowsMobile.PocketOutlook
{
    /// <summary>
    /// Collection of MessageFolders
    /// </summary>
    public class EmailMessageFolderCollection : MessageFolderCollection, ICollection, IEnumerable
    {
        #region Constructors
        internal EmailMessageFolderCollection(EmailAccount account)
            : base(account)
        {
        }

        internal EmailMessageFolderCollection(EmailAccount account, EmailMessageFolder parentFolder)
            : base(account, parentFolder)
        {
        }
        #endregion


        #region Methods
        /// <summary>
        /// Gets the folder at index through GetFolder, or null when no folder comes back; each call
        /// returns a new wrapper.
        /// </summary>
        public EmailMessageFolder this[int index]
        {
            get
            {
                IMAPIFolder folder = GetFolder(index);
                if (folder != null)
                {
                    return new EmailMessageFolder((EmailAccount)account, folder);
                }
                else
                    return null;
            }
        }

        /// <summary>
        /// Scans folders in table order and returns the first whose Name equals name exactly, or
        /// null when none does.
        /// </summary>
        public EmailMessageFolder this[string name]
        {
            get
            {
                foreach (EmailMessageFolder folder in this)
                {
                    if (folder.Name == name)
                        return folder;
                }
                return null;
            }
        }

        /// <summary>
        /// Creates a subfolder with a Unicode name under this collection's folder and wraps it, or
        /// returns null if no folder is returned.
        /// </summary>
        public EmailMessageFolder AddNew(string name)
        {
            folder.CreateFolder(0, name, 0, 0, NativeMethods.MAPI_UNICODE, out IMAPIFolder newFolder);       

            if (newFolder != null)
                 return new EmailMessageFolder((EmailAccount)account, newFolder);
             
            return null;
        }
        /// <summary>
        /// Removes specified subfolder from the collection
        /// </summary>
        /// <param name="subfolder">Subfolder to be removed</param>
        public void Remove(EmailMessageFolder subfolder)
        {
            this.DeleteFolder(subfolder.ItemId);
        }

        /// <summary>
        /// Removes specified subfolder from the collection
        /// </summary>
        /// <param name="index">the index of the subfolder to be removed</param>
        public void RemoveAt(int index)
        {
            // The folder at index is opened to read its ItemId before it is deleted.
            this.DeleteFolder(this[index].ItemId);
        }

        #region ICollection methods

        bool ICollection.IsSynchronized
        {
            get { return false; }
        }

        /// <summary>
        /// On Magneto the count comes from the table's row count, and the table is released
        /// afterwards. Elsewhere every folder is enumerated and opened just to be counted.
        /// </summary>
        public new int Count
        {
            get
            {
                int count = 0;
                if (!Utilities.IsMagneto)
                {
                    foreach (EmailMessageFolder folder in this)
                    {
                        count++;
                    }
                }
                else
                {
                    // This is a faster way to count subfolders since all query rows are cached
                    if (this.table == null)
                        this.GetTable();

                    this.table.GetRowCount(0, out uint numRows);

                    count = Convert.ToInt32(numRows);

                    this.ReleaseTable();
                }
                return count;
            }
        }

        /// <summary>
        /// Copies folders into array starting at index, one slot per folder in table order.
        /// </summary>
        void ICollection.CopyTo(Array array, int index)
        {
            int i = index;
            foreach (EmailMessageFolder folder in this)
            {
                array.SetValue(folder, i);
                i += 1;
            }
        }

        object ICollection.SyncRoot
        {
            get { return null; }
        }
        #endregion

        #region IEnumerable Members


        System.Collections.IEnumerator IEnumerable.GetEnumerator()
        {
            return new EmailMessageFolderCollectionEnumerator(this);
        }

        #region IEnumerator


        internal class EmailMessageFolderCollectionEnumerator : IEnumerator
        {
            EmailMessageFolderCollection mCollection;
            EmailMessageFolder current = null;

            /// <summary>
            /// Initializes a new instance of the <see cref="EmailMessageFolderCollectionEnumerator"/> class.
            /// </summary>
            /// <param name="collection">The collection.</param>
            internal EmailMessageFolderCollectionEnumerator(EmailMessageFolderCollection collection)
            {
                mCollection = collection;
                this.Reset();
            }

            /// <see cref="IEnumerator.Reset"/>
            public void Reset()
            {
                if (mCollection != null)
                {
                    // Releasing before GetTable restarts reading from the first row; the table may
                    // be null if a Magneto Count released it.
                    if (mCollection.table != null) // table could be null if subFolders.Count called first on a folder object
                        mCollection.ReleaseTable();
                    mCollection.GetTable();
                }
            }

            /// <see cref="IEnumerator.Current"/>
            public object Current
            {
                get
                {
                    return current;
                }
            }

            /// <see cref="IEnumerator.MoveNext"/>
            public bool MoveNext()
            {
                if (mCollection != null)
                {
                    // Each call reads the next row; an empty row ends the enumeration.
                    PropertyValue[] props = MAPIUtilities.GetSingleRow(mCollection.table);
                    if (props.Length < 1)
                        return false;

                    int objectType;

                    // The row's first column holds the folder's entry id, which the session opens
                    // as a folder.
                    byte[] id = (byte[])props[0].Value;

                    MAPIUtilities.MessageStore.session.OpenEntry(id.Length, id, 0, 0, out objectType, out IntPtr instance);
                    
                    IMAPIFolder folder = (IMAPIFolder)InTheHand.Runtime.InteropServices.Marshal2.GetTypedObjectForIUnknown(instance, typeof(IMAPIFolder));
                    // Current keeps this folder until the next successful MoveNext; before the
                    // first call it is null.
                    current = new EmailMessageFolder((EmailAccount)mCollection.account, folder);

                    return true;
                }

                return false;
            }
        }

        #endregion

        #endregion

        #endregion
    }
}
