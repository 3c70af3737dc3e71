using InTheHand.PimStore;

namespace InTheHand.WindowsMobile.PocketOutlook
{
	/// <summary>
	/// Base class for the PIM folders.
	/// </summary>
	public abstract class Folder
	{
		internal IPOutlookApp application;
		internal IFolder folder;
		internal PimItemCollection itemCollection;
		internal FolderType folderType;

		internal Folder(IPOutlookApp application, FolderType folderType)
		{
			this.application = application;
			this.folderType = folderType;
			application.GetDefaultFolder(folderType, out folder);
		}
	}
}
