using InTheHand.PimStore;

namespace InTheHand.WindowsMobile.PocketOutlook
{
    /// <summary>
    /// Represents the Task folder, provides access to task items.
    /// </summary>
    public class TaskFolder : Folder
    {
        internal TaskFolder(IPOutlookApp application)
            : base(application, FolderType.Task)
        {
        }

        /// <summary>
        /// Provides access to the collection of
        /// <see cref="Task"/> items in the folder.
        /// </summary>
        public TaskCollection Items
        {
            get
            {
                if (itemCollection == null || itemCollection.collection == null)
                {
                    if (folder == null)
                    {
                        application.GetDefaultFolder(FolderType.Task, out folder);
                    }

                    itemCollection = new TaskCollection(application, this);
                }

                return (TaskCollection)itemCollection;
            }
        }
    }
}
