namespace InTheHand.WindowsMobile.PocketOutlook
{
    /// <summary>
    /// This folder to contains items that will be sent via Infra-Red 
    /// (eg. exchanging of contact information)
    /// See Also, BeamCollection.
    /// </summary>
    public class BeamFolder : Folder
    {
        #region Constructors
        internal BeamFolder(PimStore.IPOutlookApp application) :
			base(application, FolderType.Infrared)
        {
        }
        #endregion
		
		/// <summary>
		/// Adds item to be sent via Infrared.
		/// </summary>
		/// <param name="item">The item to be sent</param>
		public void AddItem(PimItem item)
		{
			if (item is Appointment)
	            this.folder.AddItemToInfraredFolder(ItemType.Appointment, ((Appointment)item).appointment);
	        else if (item is Contact)
	            this.folder.AddItemToInfraredFolder(ItemType.Contact, ((Contact)item).contact);
	        else if (item is Task)
	            this.folder.AddItemToInfraredFolder(ItemType.Task, ((Task)item).task);
			
		}
		
		/// <summary>
		/// Queues any items in this folder, that have been added, to be
		/// sent  via Infrared.
		/// </summary>
		public void Send()
		{
			this.folder.SendToInfrared();
		}
    }

}
