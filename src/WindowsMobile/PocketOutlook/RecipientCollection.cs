using System.Collections;

namespace InTheHand.WindowsMobile.PocketOutlook
{
	/// <summary>
	/// The recipients of one kind (To, CC or Bcc) of a message.
	/// </summary>
	public class RecipientCollection : IEnumerable
	{
		private ArrayList recipients = new ArrayList();
		private Message owner;
		private RecipientCollectionType type;

		internal RecipientCollection(Message owner, RecipientCollectionType type)
		{
			this.owner = owner;
			this.type = type;
		}

		/// <summary>
		/// The number of recipients.
		/// </summary>
		public int Count
		{
			get { return recipients.Count; }
		}

		/// <summary>
		/// Adds a recipient.
		/// </summary>
		public void Add(Recipient recipient)
		{
			recipients.Add(recipient);
		}

		public IEnumerator GetEnumerator()
		{
			return recipients.GetEnumerator();
		}
	}
}
