/*
 * Presents one MAPI message store as an email account. The standard folders are opened on first
 * use: each getter reads a binary entry ID from a store property, opens it through the shared
 * session in MAPIUtilities.MessageStore, wraps the result as an IMAPIFolder and caches a new
 * EmailMessageFolder that is tied to this account. The server and transport settings are not
 * cached; every get or set goes straight to the store property after ThrowExceptionIfNotValid.
 * Dispose(true) disposes whichever folders were opened and then hands off to the base Dispose.
 */
namespace InTheHand.WindowsMobile.PocketOutlook
{
    using System;
    using InTheHand.MAPI;

    using InTheHand.Runtime.InteropServices;
    using InTheHand.Runtime.InteropServices.ComTypes;

    /// <summary>
    /// This class represents a email account within the store.
    /// </summary>
    public class EmailAccount : InTheHand.WindowsMobile.PocketOutlook.Account
    {
        /// <summary>
        /// Each cached folder stays null until its getter first runs. From then on the same
        /// EmailMessageFolder is returned until Dispose disposes it and clears the field.
        /// </summary>
        private EmailMessageFolder draftItems;
        private EmailMessageFolder inboxItems;
        private EmailMessageFolder outboxItems;
        private EmailMessageFolder sentItems;
        private EmailMessageFolder deletedItems;
        /// <summary>
        /// Built on the first read of Folders.
        /// </summary>
        private EmailMessageFolderCollection folders;

        /// <summary>
        /// The store reaches Account, and every getter and setter below reads the inherited store
        /// field.
        /// </summary>
        internal EmailAccount(InTheHand.MAPI.IMAPIProp store)
            : base(store)
        { }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources.
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed
        /// and unmanaged resources; 
        /// <c>false</c> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // With disposing false, the folder wrappers are left alone and only the base call
            // runs.
            if (disposing)
            {
                if (draftItems != null)
                {
                    draftItems.Dispose();
                    // Clearing the field means a later read of Drafts opens a fresh folder instead
                    // of returning the disposed one.
                    draftItems = null;
                }
                if (inboxItems != null)
                {
                    inboxItems.Dispose();
                    inboxItems = null;
                }
                if (outboxItems != null)
                {
                    outboxItems.Dispose();
                    outboxItems = null;
                }
                if (sentItems != null)
                {
                    sentItems.Dispose();
                    sentItems = null;
                }
                if (deletedItems != null)
                {
                    deletedItems.Dispose();
                    deletedItems = null;
                }
            }

            // Runs in both cases, after any cached folders have been disposed.
            base.Dispose(disposing); 
        }

        /// <summary>
        /// Sends an <see cref="EmailMessage"/> from this account.
        /// </summary>
        /// <param name="message">The message to send from this account.</param>
        public void Send(EmailMessage message)
        {
            // The work is done by the message; this account is passed along as the sending
            // account.
            message.Send(this);
        }

        /// <summary>
        /// The <c>Drafts</c> folder for this account.
        /// </summary>
        public EmailMessageFolder Drafts
        {
            get
            {
                if (draftItems == null)
                {
                    // The Drafts folder is found through an entry ID stored as a binary property
                    // on the account's store.
                    byte[] folderId = (byte[])MAPIUtilities.GetSingleProperty(store, (uint)AccountProperty.IpmDraftsEntryID);

                    int type;
                    IntPtr newFolderUnknown;
                    // The entry is opened through the shared MAPI session, not through this store.
                    // The returned object type is not used.
                    MAPIUtilities.MessageStore.session.OpenEntry(folderId.Length,
                        folderId, 0, 0, out type, out newFolderUnknown);

                    // The IUnknown pointer from OpenEntry is wrapped as an IMAPIFolder before
                    // EmailMessageFolder takes it.
                    IMAPIFolder folder = (IMAPIFolder)Marshal2.GetTypedObjectForIUnknown(newFolderUnknown, typeof(IMAPIFolder));
                    // Cached, so later reads skip the property lookup and the OpenEntry call.
                    draftItems = new EmailMessageFolder(this, folder);
                }

                return draftItems;
            }
        }

        /// <summary>
        /// The <c>Inbox</c> folder for this account.
        /// </summary>
        public EmailMessageFolder Inbox
        {
            get
            {
                if (inboxItems == null)
                {
                    // This follows the same steps as Drafts, keyed by the inbox entry ID property
                    // of the store.
                    byte[] folderId = (byte[])MAPIUtilities.GetSingleProperty(store, (uint)AccountProperty.IpmInboxEntryID);

                    int type;
                    IntPtr newFolderUnknown;
                    MAPIUtilities.MessageStore.session.OpenEntry(folderId.Length,
                        folderId, 0, 0, out type, out newFolderUnknown);

                    IMAPIFolder folder = (IMAPIFolder)Marshal2.GetTypedObjectForIUnknown(newFolderUnknown, typeof(IMAPIFolder));
                    inboxItems = new EmailMessageFolder(this, folder);
                }

                return inboxItems;
            }
        }

        /// <summary>
        /// The <c>Outbox</c> folder for this account.
        /// </summary>
        public EmailMessageFolder Outbox
        {
            get
            {
                if (outboxItems == null)
                {
                    // This follows the same steps as Drafts, keyed by the outbox entry ID
                    // property.
                    byte[] folderId = (byte[])MAPIUtilities.GetSingleProperty(store, (uint)AccountProperty.IpmOutboxEntryID);

                    int type;
                    IntPtr newFolderUnknown;
                    MAPIUtilities.MessageStore.session.OpenEntry(folderId.Length,
                        folderId, 0, 0, out type, out newFolderUnknown);

                    IMAPIFolder folder = (IMAPIFolder)Marshal2.GetTypedObjectForIUnknown(newFolderUnknown, typeof(IMAPIFolder));
                    outboxItems = new EmailMessageFolder(this, folder);
                }

                return outboxItems;
            }
        }

        /// <summary>
        /// The <c>SentItems</c> folder for this account.
        /// </summary>
        public EmailMessageFolder SentItems
        {
            get
            {
                if (sentItems == null)
                {
                    // This follows the same steps as Drafts, keyed by the sent-mail entry ID
                    // property.
                    byte[] folderId = (byte[])MAPIUtilities.GetSingleProperty(store, (uint)AccountProperty.IpmSentmailEntryID);

                    int type;
                    IntPtr newFolderUnknown;
                    MAPIUtilities.MessageStore.session.OpenEntry(folderId.Length,
                        folderId, 0, 0, out type, out newFolderUnknown);

                    IMAPIFolder folder = (IMAPIFolder)Marshal2.GetTypedObjectForIUnknown(newFolderUnknown, typeof(IMAPIFolder));
                    sentItems = new EmailMessageFolder(this, folder);
                }

                return sentItems;
            }
        }

        /// <summary>
        /// The <c>DeletedItems</c> folder for this account.
        /// </summary>
        public EmailMessageFolder DeletedItems
        {
            get
            {
                if (deletedItems == null)
                {
                    // This follows the same steps as Drafts, keyed by the wastebasket entry ID
                    // property.
                    byte[] folderId = (byte[])MAPIUtilities.GetSingleProperty(store, (uint)AccountProperty.IpmWasteBasketEntryID);

                    int type;
                    IntPtr newFolderUnknown;
                    MAPIUtilities.MessageStore.session.OpenEntry(folderId.Length,
                        folderId, 0, 0, out type, out newFolderUnknown);

                    IMAPIFolder folder = (IMAPIFolder)Marshal2.GetTypedObjectForIUnknown(newFolderUnknown, typeof(IMAPIFolder));
                    deletedItems = new EmailMessageFolder(this, folder);
                }

                return deletedItems;
            }
        }

        /// <summary>
        /// This collection holds all of the folders associated with this <see cref="EmailAccount"/>.
        /// </summary>
        public EmailMessageFolderCollection Folders
        {
            get
            {
                if (folders == null)
                {
                    // The collection receives this account, so it can reach the same store.
                    folders = new EmailMessageFolderCollection(this);
                }

                return folders;
            }
        }

        /// <summary>
        /// The name of the transport used by this account.
        /// </summary>
        public string Transport
        {
            get
            {
                // Every settings accessor checks validity first; the folder getters above do not.
                ThrowExceptionIfNotValid();
                // Read from the store on each call, so the value reflects the store at that
                // moment.
                return (string)MAPIUtilities.GetSingleProperty(this.store, (uint)AccountProperty.CETransportName);
            }
        }
        
        /// <summary>
        /// The name of the incoming server for this account.
        /// </summary>
        public string IncomingServer
        {
            get
            {
                ThrowExceptionIfNotValid();
                return (string)MAPIUtilities.GetSingleProperty(this.store, (uint)AccountProperty.CEIncomingServer);
            }
            set
            {
                ThrowExceptionIfNotValid();
                // Written directly to the store property. No local copy exists, so the next get
                // reads the stored value back.
                MAPIUtilities.SetSingleProperty(this.store, (uint)AccountProperty.CEIncomingServer, value);
            }
        }

        /// <summary>
        /// The name of the outgoing server for this account.
        /// </summary>
        public string OutgoingServer
        {
            get
            {
                ThrowExceptionIfNotValid();
                return (string)MAPIUtilities.GetSingleProperty(this.store, (uint)AccountProperty.CEOutgoingServer);
            }
            set
            {
                ThrowExceptionIfNotValid();
                // Written directly to the store property, in the same way as IncomingServer.
                MAPIUtilities.SetSingleProperty(this.store, (uint)AccountProperty.CEOutgoingServer, value);
            }
        }

        /// <summary>
        /// Indicates whether or not this account is the default account.
        /// </summary>
        public bool DefaultAccount
        {
            get
            {
                ThrowExceptionIfNotValid();
                // The DefaultStore property is cast straight to bool.
                return (bool)MAPIUtilities.GetSingleProperty(this.store, (uint)AccountProperty.DefaultStore);
            }
        }
    }
}
