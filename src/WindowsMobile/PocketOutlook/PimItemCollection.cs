using System;
using System.Collections;
using InTheHand.PimStore;
using InTheHand.Runtime.InteropServices;

namespace InTheHand.WindowsMobile.PocketOutlook
{
	/// <summary>
	/// Base class for the items of a PIM folder.
	/// </summary>
	public abstract class PimItemCollection : IEnumerable
	{
		internal object collection;

		internal PimItemCollection(Folder folder)
		{
			IPOutlookItemCollection items;
			folder.folder.get_Items(out items);
			collection = items;
		}

		/// <summary>
		/// The number of items in the folder.
		/// </summary>
		public int Count
		{
			get
			{
				int count;
				((IPOutlookItemCollection)collection).get_Count(out count);
				return count;
			}
		}

		/// <summary>
		/// Gets the native item at a zero-based index.
		/// </summary>
		internal object GetItem(int index, Type type)
		{
			if (index < 0 || index >= Count)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			IntPtr pItem;
			((IPOutlookItemCollection)collection).Item(index + 1, out pItem);
			return Marshal2.GetTypedObjectForIUnknown(pItem, type);
		}

		internal abstract PimItem GetPimItem(int index);

		public IEnumerator GetEnumerator()
		{
			for (int i = 0; i < Count; i++)
			{
				yield return GetPimItem(i);
			}
		}
	}

	/// <summary>
	/// The <see cref="Contact"/> items of a <see cref="ContactFolder"/>.
	/// </summary>
	public class ContactCollection : PimItemCollection
	{
		internal ContactCollection(IPOutlookApp application, ContactFolder folder)
			: base(folder)
		{
		}

		/// <summary>
		/// The contact at the specified index.
		/// </summary>
		public Contact this[int index]
		{
			get
			{
				Contact contact = new Contact((IContact)GetItem(index, typeof(IContact)));
				contact.isAdded = true;
				return contact;
			}
		}

		internal override PimItem GetPimItem(int index)
		{
			return this[index];
		}
	}

	/// <summary>
	/// The <see cref="Task"/> items of a <see cref="TaskFolder"/>.
	/// </summary>
	public class TaskCollection : PimItemCollection
	{
		internal TaskCollection(IPOutlookApp application, TaskFolder folder)
			: base(folder)
		{
		}

		/// <summary>
		/// The task at the specified index.
		/// </summary>
		public Task this[int index]
		{
			get { return new Task((ITask)GetItem(index, typeof(ITask))); }
		}

		internal override PimItem GetPimItem(int index)
		{
			return this[index];
		}
	}
}
