using InTheHand.MAPI;

namespace InTheHand.WindowsMobile.PocketOutlook
{
	/// <summary>
	/// A folder of SMS messages, which may hold other folders.
	/// </summary>
	public class SmsMessageFolder : MessageFolder
	{
		private SmsMessageFolderCollection subFolders;

		internal SmsMessageFolder(SmsAccount account, IMAPIFolder folder)
			: base(account, folder)
		{
		}

		/// <summary>
		/// Subfolders
		/// </summary>
		public SmsMessageFolderCollection SubFolders
		{
			get
			{
				if (subFolders == null)
				{
					subFolders = new SmsMessageFolderCollection((SmsAccount)this.account, this);
				}
				return subFolders;
			}
		}
	}
}
