namespace InTheHand.WindowsMobile.PocketOutlook
{
	/// <summary>
	/// An SMS message of the store.
	/// </summary>
	public class SmsMessage : Message
	{
		private string body;

		internal SmsMessage(ItemId itemId, bool readMessage)
			: base(itemId)
		{
			if (readMessage)
			{
				this.OpenNativeMessage();
				this.CacheProperties();
				this.body = MAPIUtilities.GetMessageBody(this.message);
				this.CloseNativeMessage();
			}
		}

		/// <summary>
		/// The text of the message.
		/// </summary>
		public string Body
		{
			get { return body; }
		}
	}
}
