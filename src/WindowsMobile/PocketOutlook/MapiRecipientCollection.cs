/*
 * Reads every recipient of one requested kind out of the message's recipient table once, at
 * construction, and keeps them as Recipient objects in an in-memory list. Indexing, counting,
 * copying and the public enumerator all work on that list, not on the table. Add and RemoveAt
 * change the list first and then call the message's SyncRecipients so the message picks up the
 * change. The nested enumerator instead walks the table itself, building each Recipient from fixed
 * column positions.
 */
namespace InTheHand.WindowsMobile.PocketOutlook
{
    using System;
    using System.Collections;
    using InTheHand.Mapi;
    using InTheHand.Interop;

    internal class MapiRecipientCollection : ICollection, IDisposable
    {
        /// <summary>
        /// Its table is read once in the constructor, and its SyncRecipients runs after every Add
        /// or RemoveAt.
        /// </summary>
        private Message mMessage;
        /// <summary>
        /// Stays null when GetRecipientTable leaves the pointer at zero; the collection is then
        /// simply empty.
        /// </summary>
        private MapiTable mTable;
        private int recipienttype;
        /// <summary>
        /// Snapshot taken at construction; later changes to the table are not reread.
        /// </summary>
        private ArrayList recipients;

        internal MapiRecipientCollection(Message message, RecipientCollectionType type)
        {
            this.mMessage = message;
            IntPtr ppTable = IntPtr.Zero;
            this.mMessage.message.GetRecipientTable(0, ref ppTable);
            if (ppTable != IntPtr.Zero)
            {
                this.mTable = new MapiTable(ppTable);
            }
            this.recipients = new ArrayList();
            this.recipienttype = (int)type;
            if (this.mTable != null)
            {
                uint[] lpPropTags = new uint[] { 0x0FFF0102, 0x3003001F, 0x3002001F, 0x0C150003, 0x3001001F };
                // Columns are set before any row is read, so every row carries these properties.
                this.mTable.SetColumns(lpPropTags);
                bool i = true;
                // The loop ends only when GetCurrentRow returns null; each non-null row is either
                // kept or skipped.
                while (i)
                {
                    Row currentRow = this.mTable.GetCurrentRow();
                    if (currentRow != null)
                    {
                        string displayName = null;
                        string email = null;
                        string addressType = null;
                        // Starts at 0, so a row with no type property is kept only when the
                        // requested kind is itself 0.
                        RecipientCollectionType itemtype = 0;
                        // Matches properties by id rather than by position, so column order does
                        // not matter here; a missing name, address or address type stays null.
                        for (int j = 0; j < currentRow.Count; j++)
                        {
                            switch (currentRow[j].PropertyId)
                            {
                                case MessageProperty.RecipientType:
                                    itemtype = (RecipientCollectionType)currentRow[j].Value;
                                    break;

                                case MessageProperty.DisplayName:
                                    displayName = currentRow[j].Value.ToString();
                                    break;

                                case MessageProperty.EmailAddress:
                                    email = currentRow[j].Value.ToString();
                                    break;

                                case MessageProperty.AddressType:
                                    addressType = currentRow[j].Value.ToString();
                                    break;
                            }
                        }
                        // For example, asking for Cc on a message with two To rows and one Cc row
                        // keeps just the Cc one.
                        if (itemtype == type)
                        {
                            Recipient recipient = new Recipient(displayName, email, addressType);
                            this.recipients.Add(recipient);
                        }
                    }
                    else
                    {
                        i = false;
                    }
                }
            }
        }

        public Recipient this[int index]
        {
            get
            {
                // An index outside 0 to Count minus 1 throws from the ArrayList.
                return (Recipient) this.recipients[index];
            }
        }

        public void Add(Recipient recipient)
        {
            // The list grows before the sync, so SyncRecipients already sees the new recipient.
            this.recipients.Add(recipient);
            this.mMessage.SyncRecipients();
        }

        public void RemoveAt(int index)
        {
            // A bad index throws here, before SyncRecipients is called.
            this.recipients.RemoveAt(index);
            this.mMessage.SyncRecipients();
        }

        bool ICollection.IsSynchronized
        {
            get
            {
                return false;
            }
        }

        public int Count
        {
            get
            {
                return this.recipients.Count;
            }
        }

        void ICollection.CopyTo(Array array, int index)
        {
            this.recipients.CopyTo(array, index);
        }

        object ICollection.SyncRoot
        {
            get
            {
                return null;
            }
        }

        public IEnumerator GetEnumerator()
        {
            // Adding or removing during enumeration invalidates this ArrayList enumerator.
            return this.recipients.GetEnumerator();
        }

        #region IDisposable Members

        /// <summary>
        /// Both paths only drop the two references; the cached list is kept.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            mTable = null;
            mMessage = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region Finalizer

        ~MapiRecipientCollection()
        {
            Dispose(false);
        }
        #endregion

        /// <summary>
        /// Reads columns 1, 2 and 3 by position, so it depends on the column order set in the
        /// constructor.
        /// </summary>
        internal class MapiRecipientCollectionEnumerator : IEnumerator
        {
            private MapiTable mCollection;
            private object current = null;

            internal MapiRecipientCollectionEnumerator(MapiRecipientCollection collection)
            {
                if (collection.mTable != null)
                {
                    this.mCollection = collection.mTable;
                }

            }

            public void Reset()
            {
                if (mCollection != null)
                {
                    // Moves the table cursor back to the first row.
                    mCollection.SeekRow(0);
                }
            }

            public object Current
            {
                get
                {
                    return current;
                }
            }

            /// <summary>
            /// Returns false when there is no table or no current row; a non-string value leaves
            /// the name and address type null but the email empty.
            /// </summary>
            public bool MoveNext()
            {
                if (this.mCollection != null)
                {
                    Row row = mCollection.GetCurrentRow();
                    if (row == null)
                    {
                        return false;
                    }

                    string displayName = null;
                    if (row[4].Value is string)
                    {
                        displayName = row[4].Value.ToString();
                    }

                    string email = string.Empty;
                    if (row[1].Value is string)
                    {
                        email = row[1].Value.ToString();
                    }

                    string addType = null;
                    if (row[2].Value is string)
                    {
                        addType = row[2].Value.ToString();
                    }

                    this.current = new Recipient(displayName, email, addType);

                    return true;
                }
                return false;
            }
        }
    }
}
