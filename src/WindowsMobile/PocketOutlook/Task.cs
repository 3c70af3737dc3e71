using System;
using InTheHand.PimStore;
using InTheHand.Runtime.InteropServices;

namespace InTheHand.WindowsMobile.PocketOutlook
{
	/// <summary>
	/// A task of the PIM store.
	/// </summary>
	public class Task : PimItem
	{
		internal ITask task;

		/// <summary>
		/// Opens the task of this ItemId.
		/// </summary>
		public Task(ItemId itemId)
		{
			isAdded = true;
			task = Utilities.PoomStore.GetItemFromOid(itemId.poomId) as ITask;
			if (task == null)
			{
				throw new ArgumentException("Item referred to by ItemId is not a Task");
			}
		}

		internal Task(ITask task)
		{
			isAdded = true;
			this.task = task;
		}

		internal override object ComItem
		{
			get { return task; }
		}

		protected override void Dispose(bool disposing)
		{
			if (task != null)
			{
				Marshal2.ReleaseComObject(task);
				task = null;
			}
			base.Dispose(disposing);
		}
	}
}
