/*
 * Carries the changed item's object id and its folder for PimItem events.
 */
using System;

namespace InTheHand.WindowsMobile.PocketOutlook
{
	/// <summary>
	/// Provides data for PimItem events.
	/// </summary>
	public class PimItemEventArgs : EventArgs
	{
		internal FolderType folder;
		private int oid;
		/// <summary>
		/// False unless internal code sets it.
		/// </summary>
		internal bool local = false;

		internal PimItemEventArgs(int oid, FolderType folder)
		{
			this.oid = oid;
			this.folder = folder;
		}

		/// <summary>
		/// Gets the ItemId of the item that triggered the event.
		/// </summary>
		public ItemId ItemId
		{
			get
			{
				// A new ItemId is built from the stored oid on each read.
				return new ItemId(this.oid);
			}
		}

		/// <summary>
		/// Gets a boolean indicating whether the event was occurred as a result of
		/// an action by the current application,  or as a result of a change
		/// made by a process outside the context of the application.
		/// </summary>
		public bool Local
		{
			get { return local; }
		}
	}
}
