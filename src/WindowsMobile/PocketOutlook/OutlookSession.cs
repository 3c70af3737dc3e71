using System;
using InTheHand.MAPI;
using InTheHand.PimStore;
using InTheHand.Runtime.InteropServices;

namespace InTheHand.WindowsMobile.PocketOutlook
{
	/// <summary>
	/// Represents the device's PIM store and message store: every folder and account is reached through it.
	/// </summary>
	public class OutlookSession : IDisposable
	{
		/// <summary>
		/// The application's open session, or null when none is open.
		/// </summary>
		internal static object msess;

		internal MapiSession session;
		private IPOutlookApp application;
		private ContactFolder contacts;
		private TaskFolder tasks;
		private BeamFolder infrared;
		private bool disposed = false;

		/// <summary>
		/// Opens a session on the device's PIM store and message store.
		/// </summary>
		public OutlookSession()
		{
			this.application = new IPOutlookApp();
			this.application.Logon(0);
			this.session = new MapiSession();
			msess = this;
		}

		/// <summary>
		/// The Contacts folder.
		/// </summary>
		public ContactFolder Contacts
		{
			get
			{
				if (contacts == null)
				{
					contacts = new ContactFolder(this.application);
				}
				return contacts;
			}
		}

		/// <summary>
		/// The Tasks folder.
		/// </summary>
		public TaskFolder Tasks
		{
			get
			{
				if (tasks == null)
				{
					tasks = new TaskFolder(this.application);
				}
				return tasks;
			}
		}

		/// <summary>
		/// The folder of items to be sent over infrared.
		/// </summary>
		public BeamFolder Infrared
		{
			get
			{
				if (infrared == null)
				{
					infrared = new BeamFolder(this.application);
				}
				return infrared;
			}
		}

		/// <summary>
		/// The e-mail accounts of the device.
		/// </summary>
		public EmailAccountCollection EmailAccounts
		{
			get { return this.session.EmailAccounts; }
		}

		/// <summary>
		/// The SMS account of the device.
		/// </summary>
		public SmsAccount SmsAccount
		{
			get { return this.session.SmsAccount; }
		}

		internal bool IsDisposed
		{
			get { return disposed; }
		}

		/// <summary>
		/// Gets the item of this OID, wrapped by its own type, or null if there is none.
		/// </summary>
		internal object GetItemFromOid(int oid)
		{
			IntPtr pItem;
			this.application.GetItemFromOid(oid, out pItem);
			return WrapItem(pItem);
		}

		internal object CreateItem(ItemType type)
		{
			IntPtr pItem;
			this.application.CreateItem(type, out pItem);
			return WrapItem(pItem);
		}

		private static object WrapItem(IntPtr pItem)
		{
			if (pItem == IntPtr.Zero)
			{
				return null;
			}
			IItem item = (IItem)Marshal2.GetTypedObjectForIUnknown(pItem, typeof(IItem));
			int type;
			item.get_DefaultItemType(out type);
			Marshal2.ReleaseComObject(item);
			switch ((ItemType)type)
			{
				case ItemType.Contact:
					return Marshal2.GetTypedObjectForIUnknown(pItem, typeof(IContact));
				case ItemType.Task:
					return Marshal2.GetTypedObjectForIUnknown(pItem, typeof(ITask));
				default:
					return Marshal2.GetTypedObjectForIUnknown(pItem, typeof(IAppointment));
			}
		}

		/// <summary>
		/// Closes the session.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		protected virtual void Dispose(bool disposing)
		{
			if (!disposed)
			{
				this.session.EmailAccounts.Dispose();
				this.session.Dispose();
				this.application.Logoff();
				Marshal2.ReleaseComObject(this.application);
				if (msess == this)
				{
					msess = null;
				}
				disposed = true;
			}
		}
	}
}
