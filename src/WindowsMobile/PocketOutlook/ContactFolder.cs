namespace InTheHand.WindowsMobile.PocketOutlook
{
	/// <summary>
	/// This class represents a Contacts folder containing <see cref="Contact"/> items.
	/// </summary>
	public class ContactFolder : Folder
	{
		internal ContactFolder(PimStore.IPOutlookApp application)
			: base(application, FolderType.Contact)
		{ }

		/// <summary>
		/// The <see cref="ContactCollection"/> within a <see cref="ContactFolder"/>.
		/// </summary>
		public new ContactCollection Items
		{
			get
			{
				if ((itemCollection == null) || (itemCollection.collection == null))
				{
					if (folder == null)
					{
						application.GetDefaultFolder(FolderType.Contact, out folder);
					}

					itemCollection = new ContactCollection(application, this);
				}

				return (ContactCollection)itemCollection;
			}
		}
	}
}
