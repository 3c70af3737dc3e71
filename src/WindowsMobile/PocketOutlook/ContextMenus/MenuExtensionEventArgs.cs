/*
 * Turns the object ids and item type received from a context menu into PIM item objects, in the
 * order received, for MenuExtension's Click handlers.
 */
using System;
using InTheHand.WindowsCE;

namespace InTheHand.WindowsMobile.PocketOutlook.ContextMenus
{
	/// <summary>
	/// Provides the arguments that are sent to the Click handler of the MenuExtension class.
	/// </summary>
	public class MenuExtensionEventArgs : EventArgs
	{
		PimItem[] items;

		internal MenuExtensionEventArgs(int[] oids, ItemType type)
		{
			// The array always matches oids in length. A zero id leaves a null entry, so {5, 0}
			// gives one item followed by null.
			items = new PimItem[oids.Length];
			for (int i = 0; i < items.Length; i++)
			{
				if (oids[i] != 0)
				{
					switch(type)
					{
						case ItemType.Appointment:
							items[i] = new Appointment(new ItemId(oids[i]));
							break;
						case ItemType.Contact:
							items[i] = new Contact(new ItemId(oids[i]));
							break;
						case ItemType.Task:
							items[i] = new Task(new ItemId(oids[i]));
							break;
						// Any type other than appointment, contact or task is resolved by
						// PimItem.FromItemId.
						default:
							items[i] = PimItem.FromItemId(new ItemId(oids[i]));
							break;
					}
				}
			}
		}

		/// <summary>
		/// Gets the selected items.
		/// </summary>
		public PimItem[] SelectedItems
		{
			get { return items; }
		}
	}

}
