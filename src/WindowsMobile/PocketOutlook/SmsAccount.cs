using InTheHand.MAPI;

namespace InTheHand.WindowsMobile.PocketOutlook
{
	/// <summary>
	/// The SMS account of the store.
	/// </summary>
	public class SmsAccount : Account
	{
		private SmsMessageFolderCollection folders;

		internal SmsAccount(IMAPIProp store)
			: base(store)
		{
		}

		/// <summary>
		/// The folders of this account.
		/// </summary>
		public SmsMessageFolderCollection Folders
		{
			get
			{
				if (folders == null)
				{
					folders = new SmsMessageFolderCollection(this);
				}
				return folders;
			}
		}
	}
}
