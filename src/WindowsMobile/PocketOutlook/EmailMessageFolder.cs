/*
 * Represents one folder of an email account on top of MessageFolder. It adds collections of the
 * folder's subfolders and messages, each created on first access and reused by later calls.
 */
using InTheHand.Runtime.InteropServices;


using InTheHand.MAPI;

namespace InTheHand.WindowsMobile.PocketOutlook
{
    /// <summary>
    /// EmailMessageFolder contains both the email messages and other sub Folders for organization of email
    /// </summary>
    public class EmailMessageFolder : MessageFolder
    {
        #region Constructors
        internal EmailMessageFolder(EmailAccount parentAccount, IMAPIFolder folder)
            : base(parentAccount, folder)
        {
        }
        #endregion

        #region Public Properties
        /// <summary>
        /// Subfolders
        /// </summary>
        public EmailMessageFolderCollection SubFolders
        {
            get
            {
                if (subFolders == null)
                {
                    // The subfolder collection is scoped to this folder, with the owning account
                    // cast to EmailAccount.
                    subFolders = new EmailMessageFolderCollection((EmailAccount)this.account, this);
                }

                return this.subFolders;
            }
        }

        #endregion Public Properties

        public MessageCollection Messages
        {
            get
            {
                if (messages == null)
                {
                    messages = new MessageCollection(this);
                }

                return messages;
            }
        }

        private MessageCollection messages;
        private EmailMessageFolderCollection subFolders;
    }
   
}
