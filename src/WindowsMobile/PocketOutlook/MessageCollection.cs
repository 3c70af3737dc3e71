using System.Collections;

namespace InTheHand.WindowsMobile.PocketOutlook
{
	/// <summary>
	/// The messages of a folder.
	/// </summary>
	public class MessageCollection : IEnumerable
	{
		private MessageFolder folder;

		internal MessageCollection(MessageFolder folder)
		{
			this.folder = folder;
		}

		/// <summary>
		/// The number of messages in the folder.
		/// </summary>
		public int Count
		{
			get { return folder.Count; }
		}

		/// <summary>
		/// The message at the specified index.
		/// </summary>
		public EmailMessage this[int index]
		{
			get
			{
				folder.contents.SetColumns(new uint[] { 1, (uint)MessageProperty.EntryID }, 0);
				folder.contents.SeekRow(0, index, 0);
				PropertyValue[] row = MAPIUtilities.GetSingleRow(folder.contents);
				if (index < 0 || row.Length == 0)
				{
					throw new System.ArgumentOutOfRangeException("index");
				}
				return new EmailMessage(new ItemId((byte[])row[0].Value), (EmailMessageFolder)folder);
			}
		}

		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
			{
				yield return this[i];
			}
		}
	}
}
