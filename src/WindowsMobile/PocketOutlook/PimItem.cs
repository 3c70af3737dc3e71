using System;
using InTheHand.PimStore;
using InTheHand.Runtime.InteropServices;

namespace InTheHand.WindowsMobile.PocketOutlook
{
	/// <summary>
	/// Base class for the items of the PIM store: contacts, tasks and appointments.
	/// </summary>
	public abstract class PimItem : IDisposable
	{
		internal bool isAdded;
		internal bool addedRefCount;
		internal Folder folder;

		internal PimItem()
		{
		}

		internal PimItem(Folder folder)
		{
			this.folder = folder;
		}

		/// <summary>
		/// The native item this object wraps.
		/// </summary>
		internal abstract object ComItem { get; }

		/// <summary>
		/// The unique identifier of this item.
		/// </summary>
		public ItemId ItemId
		{
			get { return new ItemId(GetOid()); }
		}

		/// <summary>
		/// Gets the item of this ItemId as a <see cref="Contact"/>, <see cref="Task"/> or <see cref="Appointment"/>.
		/// </summary>
		public static PimItem FromItemId(ItemId id)
		{
			object item = Utilities.PoomStore.GetItemFromOid(id.poomId);
			if (item == null)
			{
				return null;
			}
			Marshal2.ReleaseComObject(item);
			if (item is IContact)
			{
				return new Contact(id);
			}
			if (item is ITask)
			{
				return new Task(id);
			}
			return new Appointment(id);
		}

		/// <summary>
		/// Gets the <see cref="IItem"/> interface of a native item.
		/// </summary>
		internal IItem GetItem(object pimItem)
		{
			return (IItem)Marshal2.GetTypedObjectForIUnknown(Marshal2.GetIUnknownForObject(pimItem), typeof(IItem));
		}

		internal virtual int GetOid()
		{
			int oid;
			GetItem(ComItem).get_Oid(out oid);
			return oid;
		}

		internal virtual void Display()
		{
			GetItem(ComItem).Display(IntPtr.Zero);
		}

		/// <summary>
		/// Saves the item; an item not yet in the store is added to it.
		/// </summary>
		public virtual void Update()
		{
			if (!isAdded)
			{
				GetItem(ComItem).Save();
				isAdded = true;
			}
		}

		/// <summary>
		/// Deletes the item from the store.
		/// </summary>
		public virtual void Delete()
		{
			GetItem(ComItem).Delete();
			Dispose();
		}

		protected virtual void Dispose(bool disposing)
		{
		}

		/// <summary>
		/// Releases the native item.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}
	}
}
