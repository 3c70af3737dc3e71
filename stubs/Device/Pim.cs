/*
 * Stand-in for the device's PIM store (pimstore): the application object, its default folders
 * and item collections, and contacts, tasks and appointments as property bags keyed by slot. An
 * item is given its OID when first saved; unset strings read "" and unset dates the PIM's
 * "no date", 4501-01-01. It also keeps the infrared queue and records what was displayed and beamed.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace DeviceStandIn
{
	public static partial class Device
	{
		private static readonly Guid PimApplication = new Guid("05058F23-20BE-11D2-8F18-0000F87A4335");
		private static readonly DateTime NoDate = new DateTime(4501, 1, 1);

		private static List<PimRecord> pimRecords;
		private static List<PimItemObject> infraredQueue;
		private static List<KeyValuePair<int, int>> beamed;
		private static List<int> displayed;
		private static int nextOid;

		private static void ResetPim()
		{
			pimRecords = new List<PimRecord>();
			infraredQueue = new List<PimItemObject>();
			beamed = new List<KeyValuePair<int, int>>();
			displayed = new List<int>();
			nextOid = 0x1000;
		}

		internal static IntPtr CreateInstance(Guid clsid)
		{
			return clsid == PimApplication ? Add(new PimApp(), "IPOutlookApp") : IntPtr.Zero;
		}

		/// <summary>The PIM's task application makes a task; gives its OID.</summary>
		public static int CreateTask()
		{
			return CreatePimItem(3);
		}

		/// <summary>The PIM's calendar makes an appointment; gives its OID.</summary>
		public static int CreateAppointment()
		{
			return CreatePimItem(1);
		}

		private static int CreatePimItem(int type)
		{
			lock (Sync)
			{
				PimItemObject item = new PimItemObject(type);
				item.Save();
				return item.Record.Oid;
			}
		}

		/// <summary>The number of items of this type (1 appointment, 2 contact, 3 task) in the store.</summary>
		public static int PimItemCount(int itemType)
		{
			lock (Sync)
			{
				return pimRecords.FindAll(delegate (PimRecord r) { return r.Type == itemType; }).Count;
			}
		}

		/// <summary>What SendToInfrared sent: each item's OID and type.</summary>
		public static List<KeyValuePair<int, int>> Beamed
		{
			get { lock (Sync) return new List<KeyValuePair<int, int>>(beamed); }
		}

		public static int InfraredQueueCount
		{
			get { lock (Sync) return infraredQueue.Count; }
		}

		/// <summary>The OIDs of the items the PIM applications were asked to display.</summary>
		public static List<int> Displayed
		{
			get { lock (Sync) return new List<int>(displayed); }
		}

		private static string ViewOf(int itemType)
		{
			return itemType == 1 ? "IAppointment" : itemType == 2 ? "IContact" : "ITask";
		}

		private sealed class PimRecord
		{
			internal int Oid;
			internal int Type;
			internal Dictionary<int, object> Props = new Dictionary<int, object>();
		}

		private sealed class PimApp : DeviceObject
		{
			internal override int Call(string view, int offset, object[] a)
			{
				switch (offset)
				{
					case 28: // Logon
					case 32: // Logoff
						return S_OK;
					case 40: // GetDefaultFolder
						Out(a[1], Add(new PimFolder(Int(a[0])), "IFolder"));
						return S_OK;
					case 44: // CreateItem
						Out(a[1], Add(new PimItemObject(Int(a[0])), ViewOf(Int(a[0]))));
						return S_OK;
					case 48: // GetItemFromOid
						PimRecord record = pimRecords.Find(delegate (PimRecord r) { return r.Oid == Int(a[0]); });
						if (record == null)
							return E_INVALIDARG;
						Out(a[1], Add(new PimItemObject(record), ViewOf(record.Type)));
						return S_OK;
					default:
						return E_NOTIMPL;
				}
			}
		}

		private sealed class PimFolder : DeviceObject
		{
			private readonly int itemType;

			internal PimFolder(int folderType)
			{
				itemType = folderType == 9 ? 1 : folderType == 10 ? 2 : folderType == 13 ? 3 : 0;
			}

			internal override int Call(string view, int offset, object[] a)
			{
				switch (offset)
				{
					case 28: // get_Items
						Out(a[0], Add(new PimItems(itemType), "IPOutlookItemCollection"));
						return S_OK;
					case 32: // get_DefaultItemType
						Out(a[0], itemType);
						return S_OK;
					case 40: // AddItemToInfraredFolder
						PimItemObject item = Lookup(Addr(a[1])) as PimItemObject;
						if (item == null)
							return E_INVALIDARG;
						infraredQueue.Add(item);
						return S_OK;
					case 44: // SendToInfrared
						foreach (PimItemObject queued in infraredQueue)
							beamed.Add(new KeyValuePair<int, int>(queued.Oid, queued.Type));
						infraredQueue.Clear();
						return S_OK;
					default:
						return E_NOTIMPL;
				}
			}
		}

		private sealed class PimItems : DeviceObject
		{
			private readonly int itemType;

			internal PimItems(int itemType)
			{
				this.itemType = itemType;
			}

			internal override int Call(string view, int offset, object[] a)
			{
				List<PimRecord> items = pimRecords.FindAll(delegate (PimRecord r) { return r.Type == itemType; });
				switch (offset)
				{
					case 32: // get_Count
						Out(a[0], items.Count);
						return S_OK;
					case 44: // Item, one-based
						int index = Int(a[0]);
						if (index < 1 || index > items.Count)
							return E_INVALIDARG;
						Out(a[1], Add(new PimItemObject(items[index - 1]), ViewOf(itemType)));
						return S_OK;
					default:
						return E_NOTIMPL;
				}
			}
		}

		/// <summary>An item as an application holds it: its edits stay here until Save.</summary>
		private sealed class PimItemObject : DeviceObject
		{
			private const int BodyInk = 50;
			internal readonly int Type;
			internal PimRecord Record;
			private Dictionary<int, object> props;

			internal PimItemObject(int type)
			{
				this.Type = type;
				this.props = new Dictionary<int, object>();
			}

			internal PimItemObject(PimRecord record)
			{
				this.Type = record.Type;
				this.Record = record;
				this.props = new Dictionary<int, object>(record.Props);
			}

			internal int Oid
			{
				get { return Record == null ? 0 : Record.Oid; }
			}

			internal override string ViewFor(string iface, string current)
			{
				return iface == "IItem" || iface == ViewOf(Type) ? iface : null;
			}

			internal void Save()
			{
				if (Record == null)
				{
					Record = new PimRecord { Oid = ++nextOid, Type = Type };
					pimRecords.Add(Record);
				}
				Record.Props = new Dictionary<int, object>(props);
			}

			internal override int Call(string view, int offset, object[] a)
			{
				if (view == "IItem")
				{
					switch (offset)
					{
						case 20: return Do(428, a);
						case 24: return Do(432, a);
						case 28: return Do(440, a);
						case 40: return Do(444, a);
						case 48: // get_DefaultItemType
							Out(a[0], Type);
							return S_OK;
						default:
							return E_NOTIMPL;
					}
				}
				return view == "IContact" ? Do(offset, a) : E_NOTIMPL;
			}

			/// <summary>The slots of IContact; Save, Delete, Display and get_Oid serve IItem too.</summary>
			private int Do(int offset, object[] a)
			{
				object value;
				if (offset >= 28 && offset <= 224)
				{
					int slot = (offset - 28) / 4;
					if (!props.TryGetValue(slot, out value))
						value = slot < 2 ? (object)NoDate : "";
					if (slot < 2)
						Out(a[0], ((DateTime)value).ToOADate());
					else
						Out(a[0], Marshal.StringToBSTR((string)value));
					return S_OK;
				}
				if (offset >= 228 && offset <= 424)
				{
					props[(offset - 228) / 4] = a[0];
					return S_OK;
				}
				switch (offset)
				{
					case 428: // Save
						Save();
						return S_OK;
					case 432: // Delete
						if (Record == null)
							return E_INVALIDARG;
						pimRecords.Remove(Record);
						Record = null;
						return S_OK;
					case 436: // Copy
						PimItemObject copy = new PimItemObject(Type);
						copy.props = new Dictionary<int, object>(props);
						Out(a[0], Add(copy, ViewOf(Type)));
						return S_OK;
					case 440: // Display
						displayed.Add(Oid);
						return S_OK;
					case 444: // get_Oid
						Out(a[0], Oid);
						return S_OK;
					case 448: // put_BodyInk: a CEBLOB, count then pointer
						IntPtr blob = Addr(a[0]);
						props[BodyInk] = Bytes(Marshal.ReadIntPtr(blob, IntPtr.Size), Marshal.ReadInt32(blob));
						return S_OK;
					case 452: // get_BodyInk: the bytes go in device memory
						byte[] ink = props.TryGetValue(BodyInk, out value) ? (byte[])value : new byte[0];
						IntPtr data = IntPtr.Zero;
						if (ink.Length > 0)
						{
							data = Native.LocalAlloc(0, ink.Length);
							Marshal.Copy(ink, 0, data, ink.Length);
						}
						IntPtr target = Addr(a[0]);
						Marshal.WriteInt32(target, ink.Length);
						Marshal.WriteIntPtr(target, IntPtr.Size, data);
						return S_OK;
					default:
						return E_NOTIMPL;
				}
			}
		}
	}
}
