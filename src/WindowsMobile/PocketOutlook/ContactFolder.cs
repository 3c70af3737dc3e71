namespace InTheHand.WindowsMobile.PocketOutlook
{
	/// <summary>
	/// This class represents a Contacts folder containing <see cref="Contact"/> items.
	/// </summary>
	public class ContactFolder : InTheHand.WindowsMobile.PocketOutlook.Folder
	{
		internal ContactFolder(InTheHand.PimStore.IPOutlookApp application)
			: base(application, InTheHand.WindowsMobile.PocketOutlook.FolderType.Contact)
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
						application.GetDefaultFolder(InTheHand.WindowsMobile.PocketOutlook.FolderType.Contact, out folder);
					}

					itemCollection = new InTheHand.WindowsMobile.PocketOutlook.ContactCollection(application, this);
				}

				return (InTheHand.WindowsMobile.PocketOutlook.ContactCollection)itemCollection;
			}
		}
	}
}
