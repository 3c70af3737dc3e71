/*
 * Wraps a native MAPI IMessage for a PocketOutlook item. A message is either new, in which case
 * CreateNativeMessage makes it in a folder and takes its entry ID, or built from an ItemId and
 * opened through the shared session by OpenNativeMessage. CacheProperties copies the sender, read
 * flag, times and status into fields that the public properties return.
 * SavePropertiesToNativeObject writes the read flag and sender back. Delete and MoveTo find the
 * parent folder through ParentEntryID and pass it an entry list built from pinned buffers. Dispose
 * and the finalizer both release the native object through CloseNativeMessage.
 */
namespace InTheHand.WindowsMobile.PocketOutlook
{
    using System;
    using System.Runtime.InteropServices;
    using System.Collections.Generic;
    using System.Text;
    using InTheHand.MAPI;
    using InTheHand.Runtime.InteropServices;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// This class represents a message item.
    /// </summary>
    public class Message : IDisposable
    {
        /// <summary>
        /// Stays null until the message is opened or created, and is set back to null by
        /// CloseNativeMessage.
        /// </summary>
        internal InTheHand.MAPI.IMessage message;
        /// <summary>
        /// Records which constructor built the object.
        /// </summary>
        internal CreationType creationType;
        private Recipient fromRecipient;
        private ItemId id;
        private DateTime lastModified;
        /// <summary>
        /// Set only by CacheProperties.
        /// </summary>
        internal MSGSTATUS status;
        private bool read;
        private DateTime received;

        internal enum CreationType
        {
            New = 0,
            FromItemId = 1
        }
		
        internal Message()
        {
            // These times stand until CacheProperties overwrites them from the native message.
            received = System.DateTime.Now;
            lastModified = System.DateTime.Now;
            creationType = CreationType.New;
        }

        /// <summary>
        /// Does nothing at this level. Because it is virtual, derived message types may override
        /// it.
        /// </summary>
        internal virtual void SyncRecipients()
        {
        }

        /// <summary>
        /// Keeps only the id. The native message is opened later, on demand.
        /// </summary>
        internal Message(InTheHand.WindowsMobile.PocketOutlook.ItemId itemId)
        {
            this.read = false;
            this.received = DateTime.Now;
            this.lastModified = DateTime.Now;
            creationType = CreationType.FromItemId;
            this.id = itemId;
        }

        internal void CacheProperties()
        {
            string address = null;
            string name = null;

            uint count;
            IntPtr props;

            // The first array element is the tag count, 6, and the six property tags follow it.
            this.message.GetProps(new UInt32[] {6,
												(uint)MessageProperty.SenderEmailAddress,
											    (uint)MessageProperty.SenderName,
											    (uint)MessageProperty.MessageFlags,
											    (uint)MessageProperty.MessageDeliveryTime,
											    (uint)MessageProperty.LastModificationTime,
											    (uint)MessageProperty.MessageStatus},
                                  0, out count, out props);

            for (int i = 0; i < count; ++i)
            {
                // Each returned value takes 16 bytes, so entry i starts at props + 16 * i; for
                // example, the third entry starts at offset 32.
                PropertyValue val = PropertyValue.FromHGlobal((IntPtr)(props.ToInt32() + (i * 16)));
                // Because values are matched by ID, their order does not matter, and unlisted IDs
                // are ignored.
                switch (val.ID)
                {
                    case (uint)MessageProperty.SenderEmailAddress:
                        address = (string)val.Value;
                        break;
                    case (uint)MessageProperty.SenderName:
                        name = (string)val.Value;
                        break;
                    case (uint)MessageProperty.MessageFlags:
                        int flags = (int)val.Value;
                        // The low bit marks the message as read; for example, flags 5 gives true
                        // and flags 4 gives false.
                        read = (flags & 1) != 0;
                        break;
                    case (uint)MessageProperty.MessageDeliveryTime:
                        received = (DateTime)val.Value;
                        break;
                    case (uint)MessageProperty.LastModificationTime:
                        lastModified = (DateTime)val.Value;
                        break;
                    case (uint)MessageProperty.MessageStatus:
                        this.status = (MSGSTATUS)val.Value;
                        break;
                    default:
                        break;
                }
            }

            // The buffer is freed once the loop has copied every value into the fields.
            InTheHand.MAPI.NativeMethods.MAPIFreeBuffer(props);

            // A sender is built only when the address is non-empty, and the name may be null.
            // Otherwise From keeps its earlier value.
            if (String2.IsNullOrEmpty(address) == false)
            {
                this.fromRecipient = new Recipient(name, address);
            }
        }

        internal void CloseNativeMessage()
        {
            if (this.message != null)
            {
                // The release is skipped when the shared store is already disposed, but the field
                // is still cleared.
                if (MAPIUtilities.MessageStore.IsDisposed == false)
                {
                    Marshal2.ReleaseComObject(this.message);
                }
                this.message = null;
            }
        }

        internal void CreateNativeMessage(IMAPIFolder mapiFolder)
        {
            IntPtr unknown;
            mapiFolder.CreateMessage(0, 0x01000000, out unknown);
            // CreateMessage returns an IUnknown pointer, which is wrapped as IMessage.
            this.message = (IMessage)Marshal2.GetTypedObjectForIUnknown(unknown, typeof(IMessage));

            byte[] entryId = (byte[])MAPIUtilities.GetSingleProperty(this.message, (uint)MessageProperty.EntryID);

            // The new message's entry ID becomes its ItemId, which lets Delete and MoveTo find it
            // later.
            this.id = new ItemId(entryId);
        }

        ~Message()
        {
            // The finalizer goes through the same path as Dispose, so it closes the native message
            // too.
            Dispose(false);
        }

        /// <summary>
        /// Move the given message to the specified folder.
        /// </summary>
        /// <param name="destination">The <see cref="MessageFolder"/> to move the message to.</param>
        protected void MoveTo(MessageFolder destination)
        {
            // A message without an id does nothing.
            if (this.id != null)
            {
                IMAPIFolder srcFolder = this.GetParentFolder();
                // The id bytes are pinned so that the address written below stays valid during the
                // native call.
                GCHandle idHandle = GCHandleHelper.Alloc(this.id.mapiId);

                byte[] binary = new byte[8];
                // The 8-byte block holds a 4-byte length followed by a 4-byte pointer; for
                // example, a 24-byte id stores 24 in the first four bytes.
                BitConverter.GetBytes(id.mapiId.Length).CopyTo(binary, 0);
                BitConverter.GetBytes(GCHandleHelper.AddrOfPinnedObject(idHandle).ToInt32()).CopyTo(binary, 4);
                GCHandle binaryHandle = GCHandleHelper.Alloc(binary);

                // The entry list holds a count of 1 at offset 0 and a pointer to the binary block
                // at offset 4. The remaining bytes stay zero.
                byte[] entries = new byte[16];
                BitConverter.GetBytes(1).CopyTo(entries, 0); //cEntries
                BitConverter.GetBytes(GCHandleHelper.AddrOfPinnedObject(binaryHandle).ToInt32()).CopyTo(entries, 4); //lpbin

                try
                {
                    // The source folder receives the one-entry list and the destination's native
                    // folder.
                    srcFolder.CopyMessages(entries, 0, destination.folder, 0, 0, 1);
                }
                finally
                {
                    // Unpinning and releasing the folder happen in finally, so they run even if
                    // the native call throws.
                    binaryHandle.Free();

                    idHandle.Free();
                    Marshal2.ReleaseComObject(srcFolder);
                }
            }
        }

        /// <summary>
        /// Delete the given message.
        /// </summary>
        public void Delete()
        {
            if (this.id != null)
            {
                IMAPIFolder srcFolder = this.GetParentFolder();
                GCHandle idHandle = GCHandleHelper.Alloc(this.id.mapiId);

                byte[] binary = new byte[8];
                BitConverter.GetBytes(id.mapiId.Length).CopyTo(binary, 0);
                BitConverter.GetBytes(GCHandleHelper.AddrOfPinnedObject(idHandle).ToInt32()).CopyTo(binary, 4);
                GCHandle binaryHandle = GCHandleHelper.Alloc(binary);

                // Uses the same layout as in MoveTo, sized for exactly one entry.
                byte[] entries = new byte[1 * 8];
                BitConverter.GetBytes(1).CopyTo(entries, 0); //cEntries
                BitConverter.GetBytes(GCHandleHelper.AddrOfPinnedObject(binaryHandle).ToInt32()).CopyTo(entries, 4); //lpbin

                try
                {
                    srcFolder.DeleteMessages(entries, 0, 0, 0);
                }
                finally
                {
                    binaryHandle.Free();
                    idHandle.Free();
                    Marshal2.ReleaseComObject(srcFolder);
                }

                // After a delete, the native object is closed and the id is cleared, so a repeated
                // Delete or MoveTo returns at once.
                CloseNativeMessage();
                RemoveId();
            }
        }

        internal void OpenNativeMessage()
        {
            int type = 0;
            IntPtr unknown;

            // Needs a non-null id. The message is opened through the shared session rather than
            // through a folder.
            MAPIUtilities.MessageStore.session.OpenEntry(id.mapiId.Length, id.mapiId, 0, 0, out type, out unknown);
            message = (InTheHand.MAPI.IMessage)Marshal2.GetTypedObjectForIUnknown(unknown, typeof(InTheHand.MAPI.IMessage));
        }

        private InTheHand.MAPI.IMAPIFolder GetParentFolder()
        {
            if (this.message == null)
            {
                // The native message is opened on demand when only the id is held.
                OpenNativeMessage();
            }

            byte[] parentId = (byte[])MAPIUtilities.GetSingleProperty(this.message, (uint)MessageProperty.ParentEntryID);

            int type;
            IntPtr unknown;
            MAPIUtilities.MessageStore.session.OpenEntry(parentId.Length, parentId, 0, 0, out type, out unknown);
            // The caller owns the returned folder and must release it, as Delete and MoveTo do in
            // their finally blocks.
            InTheHand.MAPI.IMAPIFolder mapiFolder = (InTheHand.MAPI.IMAPIFolder)Marshal2.GetTypedObjectForIUnknown(unknown, typeof(InTheHand.MAPI.IMAPIFolder));

            return mapiFolder;
        }

        internal void RemoveId()
        {
            if (this.id != null)
            {
                this.id = null;
            }
        }

        internal void SavePropertiesToNativeObject()
        {
            // This is a read-modify-write, so only the low bit changes; for example, flags 6 with
            // read true becomes 7, and flags 7 with read false becomes 6.
            int flags = (int)MAPIUtilities.GetSingleProperty(message, (uint)MessageProperty.MessageFlags);
            if (read)
            {
                flags |= 1;
            }
            else
            {
                flags &= ~1;
            }
            MAPIUtilities.SetSingleProperty(message, (uint)MessageProperty.MessageFlags, flags);

            // The sender is written only when From has been set.
            if (this.fromRecipient != null)
            {
                MAPIUtilities.SetSingleProperty(message, (uint)MessageProperty.SenderName, this.fromRecipient.Name);
                MAPIUtilities.SetSingleProperty(message, (uint)MessageProperty.SenderEmailAddress, this.fromRecipient.Address);
            }
        }

        #region Public Properties

        /// <summary>
        /// Access the <see cref="Recipient"/> object that indicates the message sender.
        /// </summary>
        public Recipient From
        {
            get { return this.fromRecipient; }
            set { this.fromRecipient = value; }
        }

        /// <summary>
        /// The unique identifier of this item.
        /// </summary>
        public ItemId ItemId
        {
            get { return this.id; }
        }

        /// <summary>
        /// Last time the item was modified.
        /// </summary>
        public DateTime LastModified
        {
            get { return this.lastModified; }
        }

        /// <summary>
        /// Indication of whether or not this message has been read.
        /// </summary>
        public bool Read
        {
            get { return read; }
            set { read = value; }
        }

        /// <summary>
        /// Last time the message was received.
        /// </summary>
        public DateTime Received
        {
            get { return received; }
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed
        /// and unmanaged resources; 
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        protected void Dispose(bool disposing)
        {
            // Both disposing paths do the same thing: they release the native message.
            if (this.message != null)
            {
                CloseNativeMessage();
            }
        }

        /// <summary>
        ///Immediately releases the unmanaged resources used by this object.
        /// </summary>
        void IDisposable.Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion
    }
}
