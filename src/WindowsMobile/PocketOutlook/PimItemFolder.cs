/*
 * Exposes a folder's PIM items: Items is built once from a native pointer and cached, and Dispose
 * releases it. Data binding reaches the same list through IListSource.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using InTheHand.Runtime;
using InTheHand.Runtime.InteropServices;

namespace InTheHand.WindowsMobile.PocketOutlook
{
	public class PimItemFolder : Folder, System.ComponentModel.IListSource
	{
		internal PimItemFolder(IntPtr ptr)
			: base(ptr)
		{ }

		internal PimItemCollection mItems;

		public PimItemCollection Items
		{
			get
			{
				if (mItems == null)
				{
					// Built once; later calls return the cached collection until Dispose clears
					// it.
					IntPtr pObj = (IntPtr) this.PropertyGet(28, VarEnum.VT_UNKNOWN);
					mItems = new PimItemCollection(this, DefaultItemType, ref pObj);
				}
				return mItems;
			}
		}

		public ItemType DefaultItemType
		{
			get
			{
				// Read from the native object on every access, never cached.
				int ret = (int)this.PropertyGet(32, VarEnum.VT_I4);
				return (ItemType)ret;
			}
		}

		/// <summary>
		/// Received items from infrared port.
		/// </summary>
		public PimItemCollection ReceiveFromInfrared()
		{
			IntPtr pObj = (IntPtr)this.PropertyGet(48, VarEnum.VT_UNKNOWN);
			// A zero pointer gives null rather than an empty collection, and the result is not
			// kept in mItems, so this folder's Dispose does not release it.
			if (pObj != IntPtr.Zero)
			{
				return new PimItemCollection(this, DefaultItemType, ref pObj);
			}
			return null;
		}

		#region IListSource Members

		System.Collections.IList System.ComponentModel.IListSource.GetList()
		{
			return this.Items;
		}

		bool System.ComponentModel.IListSource.ContainsListCollection
		{
			get { return false; }
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			// The collection is disposed only on an explicit Dispose; during finalization only the
			// reference is dropped.
			if (disposing)
			{
				if (mItems != null)
				{
					mItems.Dispose();
					mItems = null;
				}
			}
			mItems = null;

			base.Dispose(disposing);
		}
	}
}
