/*
 * Models an email message held in the MAPI store. On load it reads the subject, body, importance,
 * sensitivity, size, recipients and attachments from the native message; Update and Send write
 * them back. Each public operation first opens or creates the native message, then sets
 * properties, syncs recipients and attachments, and closes it last. Property setters only change
 * managed fields until one of those calls runs. Recipients are read from the recipient table or,
 * on Magneto with an empty body, parsed from the MIME text; on write all of them are packed into
 * one native list for ModifyRecipients.
 */
using System;
using System.IO;
using System.Text;
using Microsoft.WindowsCE;
using Microsoft.WindowsCE.Forms;
using InTheHand.Runtime.InteropServices;
using InTheHand.Runtime.InteropServices.ComTypes;

using InTheHand.MAPI;

using Marshal = System.Runtime.InteropServices.Marshal;

namespace InTheHand.WindowsMobile.PocketOutlook
{
    public class EmailMessage : Message
    {
        public EmailMessage()
        {
            // A new message is parented to the Drafts folder of the first email account; Update
            // creates its native message there and reads that folder's account name as the sender
            // address.
            parentFolder = MAPIUtilities.MessageStore.EmailAccounts[0].Drafts;
        }

        /// <summary>
        /// Saves the message: with no ItemId it creates a native message in the first account's
        /// Drafts, otherwise it reopens the existing one. It then writes the managed fields,
        /// recipients and attachments, and closes the message. The native message must be open
        /// before any of the property writes below.
        /// </summary>
        public void Update()
        {
            if (this.ItemId == null)
                this.CreateNativeMessage(MAPIUtilities.MessageStore.EmailAccounts[0].Drafts.folder);
            else
                this.OpenNativeMessage();
            
            // Set outgoing properties
            MAPIUtilities.SetSingleProperty(message, (uint)MessageProperty.Subject, this.subject);
            MAPIUtilities.SetMessageBody(message, this.bodyText);
            MAPIUtilities.SetSingleProperty(message, (uint)MessageProperty.Importance, (int) this.importance);
            MAPIUtilities.SetSingleProperty(message, (uint)MessageProperty.OriginalSensitivity, (int)this.sensitivity);

            // The sender address is the Name of the account that owns the parent folder.
            MAPIUtilities.SetSingleProperty(message, (uint)MessageProperty.SenderEmailAddress, this.parentFolder.account.Name);

            // Recipients and attachments are written after the scalar properties and before the
            // final save, while the native message is still open.
            this.SyncRecipients();

            this.WriteAttachments();

            this.SavePropertiesToNativeObject();

            // Closing is the last step because every write above goes through the open message.
            this.CloseNativeMessage();
        }

        /// <summary>
        /// Opens an existing message with the first account's Drafts as its parent folder.
        /// </summary>
        internal EmailMessage(ItemId id)
            : this(id, MAPIUtilities.MessageStore.EmailAccounts[0].Drafts)
        {
        }

        /// <summary>
        /// Loads an existing message: the native message is opened once, read in full, and closed
        /// before the constructor returns.
        /// </summary>
        internal EmailMessage(ItemId id, EmailMessageFolder parent)
            : base(id)
        {
            this.creationType = CreationType.FromItemId;

            // Open an IMessage for this item
            this.OpenNativeMessage();

            this.CacheProperties();

			this.parentFolder = parent;
			
			// Fresh collections are created here so PopulateRecipients and ParseMime add into
			// empty lists.
			this.toRecipients = new RecipientCollection(this, RecipientCollectionType.To);
            this.ccRecipients = new RecipientCollection(this, RecipientCollectionType.Cc);
            this.bccRecipients = new RecipientCollection(this, RecipientCollectionType.Bcc);
			
			// Magneto body text is unicode so can just read body and check if null
            if (!Utilities.IsMagneto)
            {
                // Off Magneto, recipients come from the MAPI recipient table and the body is read
                // directly.
                this.PopulateRecipients();
                this.bodyText = MAPIUtilities.GetMessageBody(message);
            }
            else
            {
                // On Magneto the body is read first. An empty or null body means the content is
                // parsed from the MIME text instead, which also fills To, CC and the subject.
                this.bodyText = MAPIUtilities.GetMessageBody(message);
                if (String2.IsNullOrEmpty(this.bodyText))
                    this.ParseMime();
                else
                    this.PopulateRecipients();
            }

            // Attachments are opened through the native message, so they are read before it is
            // closed at the end.
            this.ReadAttachments();

            uint propCount;
            IntPtr pvs;
            // The leading 4 is the count of the four property tags that follow. A property that is
            // not returned keeps its field's current value, e.g. Normal importance; a subject that
            // is returned overwrites one set by ParseMime.
            this.message.GetProps(new uint[] {
                4, (uint)MessageProperty.Subject,
                (uint)MessageProperty.Importance, (uint)MessageProperty.OriginalSensitivity,
                (uint)MessageProperty.ContentLengthEx }, 0, out propCount, out pvs);
            for (int j = 0; j < propCount; j++)
            {
                // Returned values are read at a 16-byte stride, so the third value (j = 2) starts
                // 32 bytes past pvs.
                PropertyValue value = PropertyValue.FromHGlobal((IntPtr)(pvs.ToInt32() + j * 16));
                switch (value.ID)
                {
                    case (uint)MessageProperty.Importance:
                        importance = (Importance) value.Value;
                        break;
                    case (uint)MessageProperty.OriginalSensitivity:
                        sensitivity = (Sensitivity) value.Value;
                        break;
                    case (uint)MessageProperty.Subject:
                        subject = (string)value.Value;
                        break;
                    case (uint)MessageProperty.ContentLengthEx:
                        size = (int)value.Value;
                        break;
                }
            }

            // The buffer from GetProps is freed only after every value has been copied into a
            // field.
            NativeMethods.MAPIFreeBuffer(pvs);
            
            this.CloseNativeMessage();
        }

        #region RecipientArray Marshalling
        /// <summary>
        /// Builds one native list holding every To, CC and Bcc recipient and passes it to
        /// ModifyRecipients. The list starts with a 4-byte count, followed by one 12-byte entry per
        /// recipient in To, CC, Bcc order, with i running across all three lists. Entry i stores
        /// propId at 4 + 12i + 4 and the recipient pointer at 4 + 12i + 8, so the second recipient
        /// (i = 1) uses offsets 20 and 24.
        /// </summary>
        internal override void SyncRecipients()
        {
            // Calc space for recipient list, 76 bytes for each recipient + RECIPIENT_ARRAY
            int numRecip = this.To.Count + this.CC.Count + this.Bcc.Count;
            // Space is sized from numRecip plus the 4-byte count; with no recipients the list
            // holds only a count of zero.
            IntPtr pl = NativeMethods.AllocMapi(numRecip * 76 + 4);

            // Write count
            Marshal.WriteInt32(pl, numRecip);

            // Add recipients
            int i = 0;
            int propId = 0;
            foreach (Recipient rec in this.toRecipients)
            {
                // Each recipient is converted with pl passed in, its collection type and "SMTP" as
                // address type; the returned pointer and propId fill its entry.
                IntPtr recipsp = rec.ToHGlobal(pl, RecipientCollectionType.To, out propId, "SMTP");

                Marshal.WriteInt32(pl, 4 + (12 * i) + 4, propId);
                Marshal.WriteInt32(pl, 4 + (12 * i) + 8, recipsp.ToInt32());

                i++;
            }

            foreach (Recipient rec in this.ccRecipients)
            {
                IntPtr recipsp = rec.ToHGlobal(pl, RecipientCollectionType.Cc, out propId, "SMTP");

                Marshal.WriteInt32(pl, 4 + (12 * i) + 4, propId);
                Marshal.WriteInt32(pl, 4 + (12 * i) + 8, recipsp.ToInt32());

                i++;
            }
            foreach (Recipient rec in this.bccRecipients)
            {
                IntPtr recipsp = rec.ToHGlobal(pl, RecipientCollectionType.Bcc, out propId, "SMTP");

                Marshal.WriteInt32(pl, 4 + (12 * i) + 4, propId);
                Marshal.WriteInt32(pl, 4 + (12 * i) + 8, recipsp.ToInt32());

                i++;
            }

            try
            {
                message.ModifyRecipients(0, pl);

            }
            finally
            {
                // The list is freed in finally, so it is released whether or not ModifyRecipients
                // succeeds.
                NativeMethods.FreeProws(pl); // now make sure the row(s) are freed.
            }
        }
        #endregion // Recipient Array

        #region Recipient Methods
        private static void AddRecipients(RecipientCollection rc, string recipients)
        {
            string[] RecipArray;
            RecipArray = recipients.Split(new Char[] { ';' });
            foreach (string recipient in RecipArray)
            {
                rc.Add(new Recipient(recipient));
            }
        }
        #endregion // Recipient Methods

        #region Message Parsing

        /// <summary>
        /// Reads the recipient table one row at a time until an empty row comes back. Each row
        /// yields a Recipient from its display name and email address, which is added to the To, CC
        /// or Bcc list named by the row's recipient type.
        /// </summary>
        private void PopulateRecipients()
        {
            IMAPITable ipTab = null;
            IntPtr ip;

            int hr = message.GetRecipientTable(0, out ip);
            // A missing recipient table is treated as no recipients; any other failure code is
            // thrown.
            if (hr == MAPI_E.NOT_FOUND) // mapi doesn't read recipients of outlook email messages
                return;

            InTheHand.Runtime.InteropServices.Marshal2.ThrowExceptionForHR(hr);

            ipTab = (IMAPITable)Marshal2.GetTypedObjectForIUnknown(ip, typeof(IMAPITable));

            if (ipTab != null)
            {
                bool moreRows = true;
                while (moreRows)
                {
                    // read 1 rows...
                    PropertyValue[] rows = MAPIUtilities.GetSingleRow(ipTab);

                    if (rows.Length > 0)
                    {
                        string displayName = null;
                        string mailAddress = null;
                        // Type 0 remains when a row has no recipient-type column; a row whose type
                        // matches none of the three cases below is built but not added.
                        RecipientCollectionType recipientType = (RecipientCollectionType)0;

                        for (int i = 0; i < rows.Length; i++)
                        {
                            switch ((MessageProperty)rows[i].ID)
                            {
                                case MessageProperty.RecipientType:
                                    recipientType = (RecipientCollectionType)rows[i].Value;
                                    break;

                                case MessageProperty.DisplayName:
                                    displayName = rows[i].Value.ToString();
                                    break;

                                case MessageProperty.EmailAddress:
                                    mailAddress = rows[i].Value.ToString();
                                    break;
                            }
                        }

                        Recipient newrec = new Recipient(displayName, mailAddress);
                        switch (recipientType)
                        {
                            case RecipientCollectionType.To:
                                To.Add(newrec);
                                break;
                            case RecipientCollectionType.Cc:
                                CC.Add(newrec);
                                break;
                            case RecipientCollectionType.Bcc:
                                Bcc.Add(newrec);
                                break;
                        }
                    }
                    else
                        moreRows = false;
                }

                // The table is released once the rows run out.
                Marshal2.ReleaseComObject(ipTab);
            }
        }

        /// <summary>
        /// Parses the message's MIME text stream read as ASCII. Header lines up to the first empty
        /// line supply To, CC and Subject, and every later line is appended to the body with CRLF.
        /// Prefixes are matched case-sensitively including their trailing space, e.g. "Subject: Hi"
        /// sets the subject to "Hi".
        /// </summary>
        private void ParseMime()
        {
            // Used when opening an existing message
            IntPtr pComStream;
            message.OpenProperty((uint)MessageProperty.CEMimeText, 0, 0, 0, out pComStream);
            // If no stream is returned, recipients, subject and body stay as they were.
            if (pComStream != IntPtr.Zero)
            {
                // Create a Stream object from the pointer
                IStream iStm = (IStream)Marshal2.GetTypedObjectForIUnknown(pComStream, typeof(IStream));
                ComStream retStream = new ComStream(iStm);
                StreamReader sr = new StreamReader(retStream, Encoding.ASCII);
                string line = sr.ReadLine();

                bool inBody = false;
                StringBuilder tempText = new StringBuilder();

                while (line != null)
                {
                    if (inBody)
                    {
                        tempText.Append(line + "\r\n");
                    }
                    else
                    {
                        if (line == "")
                        {
                            // For a header-only message parsing stops at the end of the headers,
                            // leaving bodyText unchanged.
                            if ((this.status & MSGSTATUS.HEADERONLY) == MSGSTATUS.HEADERONLY)
                            {
                                sr.Close();
                                return;
                            }
                            inBody = true;
                        }
                        else
                        {
                            if (line.StartsWith("To: "))
                            {
                                // Remove(0, 4) drops the "To: " prefix, so "To: a@x;b@y" passes
                                // "a@x;b@y" on.
                                string recips = line.Remove(0, 4);
                                AddRecipients(this.toRecipients, recips);
                            }
                            else if (line.StartsWith("CC: "))
                            {
                                string recips = line.Remove(0, 4);
                                AddRecipients(this.ccRecipients, recips);
                            }
                            else if (line.StartsWith("Subject: "))
                            {
                                this.subject = line.Remove(0, 9);
                            }
                        }
                    }
                    line = sr.ReadLine();
                }

                sr.Close();

                // The body is assigned only after the whole stream has been read.
                this.bodyText = tempText.ToString();
            }
        }
        #endregion

        #region Properties

        public string Subject
        {
            get { return subject; }
            set { subject = value; }
        }

        /// <summary>
        /// Created on first access if still null; the loading constructor already sets up all three
        /// recipient lists.
        /// </summary>
        public RecipientCollection To
        {
            get
            {
                if (toRecipients == null)
                {
                    toRecipients = new RecipientCollection(this, RecipientCollectionType.To);
                }
                return toRecipients;
            }
        }

        public RecipientCollection CC
        {
            get
            {
                if (ccRecipients == null)
                {
                    ccRecipients = new RecipientCollection(this, RecipientCollectionType.Cc);
                }
                return ccRecipients;
            }
        }

        public RecipientCollection Bcc
        {
            get
            {   
                if (bccRecipients == null)
                {
                    bccRecipients = new RecipientCollection(this, RecipientCollectionType.Bcc);
                }
                return bccRecipients;
            }
        }

        /// <summary>
        /// Created on first access; ReadAttachments and WriteAttachments go through this property,
        /// so they never see a null collection.
        /// </summary>
        public AttachmentCollection Attachments
        {
            get
            {
                if (attachmentCollection == null)
                {
                    attachmentCollection = new AttachmentCollection();
                }
                return attachmentCollection;
            }
        }
 
        #endregion // Properties

        #region Methods
        /// <summary>
        /// Looks up the account by name and sends through it.
        /// </summary>
        public void Send(string accountName)
        {
            this.Send(MAPIUtilities.MessageStore.EmailAccounts[accountName]);
        }

        /// <summary>
        /// Sends the message through the given account. With no open native message, it is created
        /// in the account's Drafts folder when there is no ItemId, or reopened otherwise. A message
        /// whose parent folder differs from that Drafts folder is moved there first. Recipients,
        /// flags, status, content and attachments are then written; the message is submitted and
        /// closed, and its id is removed.
        /// </summary>
        public void Send(EmailAccount account)
        {
            if (this.message == null)
                if (this.ItemId == null)
                {
                    this.CreateNativeMessage(account.Drafts.folder);
                    this.parentFolder = account.Drafts;
                }
                else
                    this.OpenNativeMessage();

            // Folders are compared by ItemId, and for entry-id based ids that comparison asks the
            // MAPI session to compare the two entry ids.
            if (this.parentFolder.ItemId != account.Drafts.ItemId)
            {
                this.MoveTo(account.Drafts);
                this.parentFolder = account.Drafts;
            }
            
            this.SyncRecipients();
            int messageFlags = 40;
            int messageStatus = 128 * 1024;

            // Set outgoing properties
            MAPIUtilities.SetSingleProperty(message, (uint)MessageProperty.MessageFlags, messageFlags);
            MAPIUtilities.SetSingleProperty(message, (uint)MessageProperty.MessageStatus, messageStatus);

			// Unlike Update, Send does not write a null subject, so the native message keeps the
			// subject it already has.
			if (this.Subject != null)
                MAPIUtilities.SetSingleProperty(message, (uint)MessageProperty.Subject, this.subject);

            MAPIUtilities.SetMessageBody(message, this.bodyText);

            MAPIUtilities.SetSingleProperty(message, (uint)MessageProperty.Importance, (int)this.importance);
            MAPIUtilities.SetSingleProperty(message, (uint)MessageProperty.OriginalSensitivity, (int)this.sensitivity);

            this.WriteAttachments();

            // Submission comes after every property and attachment is written; the message is
            // closed afterwards.
            message.SubmitMessage(0);

            this.CloseNativeMessage();
            this.RemoveId();
        }

        #endregion // Methods

        private AttachmentCollection attachmentCollection;
		/// <summary>
		/// Parent folder of the message: Update reads its account name as the sender, and Send
		/// compares it with the target account's Drafts.
		/// </summary>
		private EmailMessageFolder parentFolder;
		
        #region RecipientProperties

        /// <summary>
        /// Each list is tied to this message and its type; SyncRecipients writes them in To, CC,
        /// Bcc order.
        /// </summary>
        private RecipientCollection toRecipients;
        private RecipientCollection ccRecipients;
        private RecipientCollection bccRecipients;

        #endregion // RecipientProperties

        #region Attachment Reading and Writing

        /// <summary>
        /// Reads existing attachments only when the HasAttachments property is present and true. It
        /// walks the attachment table row by row, opens each attachment by the number in the row's
        /// first column, and wraps it as an Attachment.
        /// </summary>
        private void ReadAttachments()
        {
            object hasAttach = MAPIUtilities.GetSingleProperty(message, (uint)MessageProperty.HasAttachments);

            if (hasAttach != null && (bool)hasAttach)
            {
                IntPtr pAttachTable;
                message.GetAttachmentTable(0, out pAttachTable);

                if (pAttachTable != IntPtr.Zero)
                {
                    IMAPITable attachTable = (IMAPITable)InTheHand.Runtime.InteropServices.Marshal2.GetTypedObjectForIUnknown(pAttachTable, typeof(IMAPITable));

                    PropertyValue[] attachList = MAPIUtilities.GetSingleRow(attachTable);
                    while (attachList.Length > 0)
                    {
                        IntPtr pAttach;
                        message.OpenAttach((int)attachList[0].Value, IntPtr.Zero, 0, out pAttach);

                        IMAPIProp attach = (IMAPIProp)InTheHand.Runtime.InteropServices.Marshal2.GetTypedObjectForIUnknown(pAttach, typeof(IMAPIProp));

                        this.Attachments.Add(new Attachment(attach));

                        attachList = MAPIUtilities.GetSingleRow(attachTable);
                    }

                    // The table is released after the last row has been read.
                    InTheHand.Runtime.InteropServices.Marshal2.ReleaseComObject(attachTable);
                }
            }
        }

        /// <summary>
        /// Writes attachments still marked createdNew to the open native message and skips those
        /// loaded from it. Each one is added by value under its bare file name, and its file's
        /// bytes are copied into the attachment data in 512-byte blocks. For example, a 1300-byte
        /// file is written as 512, 512 and 276 bytes.
        /// </summary>
        private void WriteAttachments()
        {
            if (this.Attachments.Count > 0)
            {
                int attachmentNumber = 0;
                IMAPIProp attach;

                byte[] scoopBytes = new byte[512];

                foreach (Attachment file in this.Attachments)
                {
                    if (file.createdNew)
                    {
                        try
                        {
                            // An attachment whose file does not exist is skipped and keeps
                            // createdNew, so a later write tries it again.
                            if (File.Exists(file.Name))
                            {
                                message.CreateAttach(0, 0, out attachmentNumber, out IntPtr pAttach);

                                attach = (IMAPIProp)InTheHand.Runtime.InteropServices.Marshal2.GetTypedObjectForIUnknown(pAttach, typeof(IMAPIProp));

                                file.attachment = attach;

                                MAPIUtilities.SetSingleProperty(attach, (uint)MessageProperty.AttachmentMethod, (int)AttachMethod.ATTACH_BY_VALUE);
                                // Only the file-name part of the path is stored, e.g. "\My
                                // Documents\a.txt" becomes "a.txt".
                                MAPIUtilities.SetSingleProperty(attach, (uint)MessageProperty.AttachmentFilename, Path.GetFileName(file.Name));
                                BinaryReader reader = new BinaryReader(new FileStream(file.Name, FileMode.Open, FileAccess.Read, FileShare.ReadWrite));

                                //write the file in blocks
                                attach.OpenProperty((uint)MessageProperty.AttachmentDataBin, 0, 0, 1, out IntPtr dataStream);
                                if (dataStream != IntPtr.Zero)
                                {
                                    IStream attachStream = (IStream)InTheHand.Runtime.InteropServices.Marshal2.GetTypedObjectForIUnknown(dataStream, typeof(IStream));
                                    ComStream cs = new ComStream(attachStream);

                                    //write out the attachment in blocks
                                    int bytesRead = reader.Read(scoopBytes, 0, scoopBytes.Length);
                                    while (bytesRead > 0)
                                    {
                                        cs.Write(scoopBytes, 0, bytesRead);
                                        bytesRead = reader.Read(scoopBytes, 0, scoopBytes.Length);
                                    }

                                    cs.Close();
                                }
                                reader.Close();

                                // Clearing createdNew stops a later Update or Send from attaching
                                // the same file again.
                                file.createdNew = false;
                            }
                        }
                        catch (Exception)
                        {
                            // Attachments are critical, must ensure that 
                            // attachment was created before committing
                            throw new PocketOutlookException("Error attaching files to the message to be sent.");
                        }
                    }
                }
            }
        }

        #endregion

        #region Public properties

        public string BodyText
        {
            get { return bodyText; }
            set { bodyText = value; }
        }

        /// <summary>
        /// HEADERONLY is tested first, so a status with both bits set reports HeaderOnly.
        /// </summary>
        public DownloadState DownloadState
        {
            get
            {
                if ((this.status & MSGSTATUS.HEADERONLY) == MSGSTATUS.HEADERONLY)
                    return DownloadState.HeaderOnly;
                if ((this.status & MSGSTATUS.PARTIAL) == MSGSTATUS.PARTIAL)
                    return DownloadState.Partial;

                return DownloadState.FullItem;
            }
        }

        /// <summary>
        /// Filled from ContentLengthEx when an existing message is loaded; for a new message it
        /// stays 0.
        /// </summary>
        public int Size
        {
            get { return size; }
        }

        #endregion

        #region message properties

        /// <summary>
        /// Starts empty rather than null, so a new message writes an empty body unless BodyText is
        /// set.
        /// </summary>
        private string bodyText = "";

        private Importance importance = Importance.Normal;
        private Sensitivity sensitivity = Sensitivity.Normal;

        private string subject = "";
        private int size;

        public Importance Importance
        {
            get { return importance; }
            set { importance = value; }
        }

        public Sensitivity Sensitivity
        {
            get { return sensitivity; }
            set { sensitivity = value; }
        }

        #endregion

        /// <summary>
        /// Moves this email message to the specified folder
        /// </summary>
        /// <param name="destination">destination folder</param>
        public new void MoveTo(EmailMessageFolder destination)
        {
            // Hides the base MoveTo so callers of this type pass an email folder; the base class
            // performs the move.
            base.MoveTo(destination);
        }
    }
}
