using System;
using InTheHand.MAPI;
using InTheHand.Runtime.InteropServices;

namespace InTheHand.WindowsMobile.PocketOutlook
{
	/// <summary>
	/// Base class for the message accounts of the store.
	/// </summary>
	public abstract class Account
	{
		internal IMAPIProp store;

		internal Account(IMAPIProp store)
		{
			this.store = store;
		}

		/// <summary>
		/// The name of this account.
		/// </summary>
		public string Name
		{
			get
			{
				ThrowExceptionIfNotValid();
				return (string)MAPIUtilities.GetSingleProperty(this.store, (uint)AccountProperty.DisplayName);
			}
		}

		internal void ThrowExceptionIfNotValid()
		{
			if (this.store == null)
			{
				throw new ObjectDisposedException(this.GetType().Name);
			}
		}

		/// <summary>
		/// Releases the account's store.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{
			if (this.store != null)
			{
				Marshal2.ReleaseComObject(this.store);
				this.store = null;
			}
		}

		internal void Dispose()
		{
			Dispose(true);
		}
	}
}
