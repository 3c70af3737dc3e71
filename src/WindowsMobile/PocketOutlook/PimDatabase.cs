/*
 * A hidden MessageWindow that turns window messages into PIM notifications. Messages registered
 * through AddCePimCommand become context-menu calls on the parent OutlookSession. Database
 * notifications for created, changed and deleted records first raise this class's own events and
 * then call the matching OutlookSession method. The record type is found by matching the table
 * object ID in LParam against m_tables, and Dispose closes each nonzero table handle once.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;

using Microsoft.WindowsCE.Forms;
using InTheHand.WindowsCE;

namespace InTheHand.WindowsMobile.PocketOutlook
{
	internal sealed class PimDatabase : MessageWindow, IDisposable
	{
		[DllImport("coredll.dll")]
		private static extern int RegisterWindowMessage(string name);
		[DllImport("coredll.dll")]
		private static extern uint CeOpenDatabaseEx(InTheHand.WindowsCE.CeGuid pceguid, ref Int32 oidDbase,
			string tableName, uint sortProperty, int flags, byte[] notification);
		[DllImport("coredll.dll")]
		private static extern bool CloseHandle(uint handle);

		public void AddCePimCommand(string name)
		{
			// Names are lower-cased first, so differently cased spellings share one message ID;
			// since RegisterWindowMessage returns the same ID for the same string, adding a name
			// twice makes Hashtable.Add throw ArgumentException.
			int msg = RegisterWindowMessage(name.ToLower());
			m_pimcommands.Add(msg, name.ToLower());
		}

		/// <summary>
		/// Receives context-menu calls and item add, change and remove calls from WndProc.
		/// </summary>
		private OutlookSession mParent;
		private CeDbTableInfo[] m_tables;
		internal byte[] m_request ;
		private bool disposed = false;
		/// <summary>
		/// Maps each registered message ID to its lower-cased command name; WndProc scans it on
		/// every message.
		/// </summary>
		private Hashtable m_pimcommands = new Hashtable();

		internal PimDatabase(OutlookSession parent)
		{
			mParent = parent;
		}

		~PimDatabase()
		{
			// Runs the same Dispose, so table handles are closed even without an explicit Dispose
			// call.
			Dispose();
		}
		
		public void Dispose()
		{
			// The disposed flag makes any later call a no-op, including the finalizer running
			// after an explicit Dispose.
			if (!disposed)
			{
				// close any HANDLEs
				if (m_tables != null)
				{
					foreach(CeDbTableInfo tableInfo in m_tables)
					{
						if (tableInfo.Handle != 0)
						{
							PimDatabase.CloseHandle(tableInfo.Handle);
						}
					}
				}
				m_tables = null;
				
				disposed = true;
				
				base.Dispose();
			}
		}

		#region Event Members

		private PimEventHandler itemCreated;
		private PimEventHandler itemChanged;
		private PimEventHandler itemDeleted;
		public event PimEventHandler ItemCreated
		{
			// Synchronized makes add and remove lock on this instance, so concurrent subscriptions
			// do not lose handlers.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { this.itemCreated += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { this.itemCreated -= value; }
		}

		public event PimEventHandler ItemChanged
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { this.itemChanged += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { this.itemChanged -= value; }
		}

		public event PimEventHandler ItemDeleted
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { this.itemDeleted += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { this.itemDeleted -= value; }
		}
		#endregion

		protected override void WndProc(ref Microsoft.WindowsCE.Forms.Message m)
		{
			// check if this is a Context menu message
			foreach (DictionaryEntry de in m_pimcommands)
			{
				// Every entry is checked, and a match does not stop the notification switch below
				// from also running; LParam becomes the ItemType, WParam the object ID, and the
				// command name the Sender.
				if (m.Msg == (int)de.Key)
				{
					mParent.OnContextMenu(new PimEventArgs( 
						(ItemType)(int)m.LParam, (int)m.WParam, de.Value.ToString()));
				}
			}

			// handle CEDB_WINDOW_MESSAGE's
			switch ((CeDbNotifications)m.Msg)
			{
				case CeDbNotifications.Created:
					// Subscribers to this class's event run first, then the parent session, and
					// each receives its own PimEventArgs.
					if (itemCreated != null)
						itemCreated(this,		// sender
							new PimEventArgs(
								// type
								TypeFromTableOid(m.LParam.ToInt32()),
								// oid of item
								(int)m.WParam,
								// source of change
								string.Empty
							)
						);
					mParent.OnItemAdd( new PimEventArgs( TypeFromTableOid(m.LParam.ToInt32()), 
						(int)m.WParam,string.Empty ));
					break;
				case CeDbNotifications.Changed:
					if (itemChanged != null)
						itemChanged(this,		// sender
							new PimEventArgs(
								// type
								TypeFromTableOid(m.LParam.ToInt32()),
								// oid of item
								(int)m.WParam,
								// source of change
								string.Empty
							)
						);
					mParent.OnItemChange(new PimEventArgs( TypeFromTableOid(m.LParam.ToInt32()), 
						(int)m.WParam,string.Empty));
					break;
				case CeDbNotifications.RecordDeleted:
					if (itemDeleted != null)
						itemDeleted(this,		// sender
							new PimEventArgs(
								// type
								TypeFromTableOid(m.LParam.ToInt32()),
								// oid of item
								(int)m.WParam,
								// source of change
								string.Empty
							)
						);
					mParent.OnItemRemove( new PimEventArgs( TypeFromTableOid(m.LParam.ToInt32()), 
						(int)m.WParam ,string.Empty));
					break;
				// Database deletion is recognised but raises nothing.
				case CeDbNotifications.DatabaseDeleted:
					break;
			}

			// Every message, handled or not, still reaches the base window procedure.
			base.WndProc(ref m);
		}

		ItemType TypeFromTableOid(int oid)
		{
			// Linear scan; an object ID with no matching table yields ItemType.None.
			foreach (CeDbTableInfo ti in m_tables)
			{
				if (ti.Oid == oid)
				{
					return ti.Type;
				}
			}
			return ItemType.None;
		}

		/// <summary>
		/// Holds one table: the object ID matched against notifications, its item type, its name,
		/// and the handle Dispose closes.
		/// </summary>
		private struct CeDbTableInfo
		{
			public Int32 Oid;
			ItemType _type;
			public ItemType Type { get { return _type; } }
			string _tableName;
			public string TableName { get { return _tableName; } }
			uint _handle;
			public uint Handle { get { return _handle; } set { _handle = value; } }

			public CeDbTableInfo(Int32 oid, ItemType type, string tableName, uint handle)
			{
				Oid = oid;
				_type = type;
				_tableName = tableName;
				_handle = handle;
			}
		}

	}
}
