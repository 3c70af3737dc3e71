/*
 * Stand-in for the device's MAPI message store (cemapi): sessions, the message-stores table, one
 * store per account (the "ActiveSync" e-mail account and "SMS" on a new device), folders with live
 * hierarchy and contents tables, messages with properties, body streams, recipients and
 * attachments. Entry ids are 16 bytes. Every change is kept at once.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace DeviceStandIn
{
	/// <summary>An e-mail as the device receives it.</summary>
	public sealed class Email
	{
		public string Account = "ActiveSync";
		public string SenderName;
		public string SenderAddress;
		public string[] To = new string[0];
		public string[] CC = new string[0];
		public string Subject = "";
		public string Body = "";
		public int Importance = 1;
		public int Sensitivity;
		public bool Read;
		public Dictionary<string, byte[]> Attachments = new Dictionary<string, byte[]>();
	}

	public static partial class Device
	{
		internal const int MAPI_E_COLLISION = unchecked((int)0x80040604);
		private const uint PR_ENTRYID = 0x0FFF0102, PR_DISPLAY_NAME = 0x3001001F, PR_BODY = 0x1000001F;
		private const uint PR_RECIPIENT_TYPE = 0x0C150003, PR_EMAIL_ADDRESS = 0x3003001F, PR_ADDRTYPE = 0x3002001F;
		private const uint PR_ATTACH_NUM = 0x0E210003, PR_ATTACH_FILENAME = 0x3704001F, PR_ATTACH_SIZE = 0x0E200003, PR_ATTACH_DATA = 0x37010102;
		private static readonly string[] SpecialFolders = { "Inbox", "Drafts", "Outbox", "Sent Items", "Deleted Items" };
		private static readonly uint[] SpecialFolderTags = { 0x81060102, 0x81040102, 0x35E20102, 0x35E40102, 0x35E30102 };

		private static List<MapiStore> stores;
		private static Dictionary<Guid, MapiProps> entries;

		private static void ResetMapi()
		{
			stores = new List<MapiStore>();
			entries = new Dictionary<Guid, MapiProps>();
			AddStore("ActiveSync", "ActiveSync", "", "").Props[0x3400000B] = true;
			AddStore("SMS", "SMS", "", "");
		}

		/// <summary>Adds an e-mail account, with its store and special folders.</summary>
		public static void AddEmailAccount(string name, string transport, string incomingServer, string outgoingServer)
		{
			lock (Sync)
			{
				AddStore(name, transport, incomingServer, outgoingServer);
			}
		}

		/// <summary>Delivers an e-mail into its account's Inbox.</summary>
		public static void DeliverEmail(Email email)
		{
			lock (Sync)
			{
				MapiMessage message = new MapiMessage(Store(email.Account).Folder("Inbox"));
				message.Props[0x0E070003] = email.Read ? 1 : 0;
				message.Props[0x0037001F] = email.Subject;
				message.Props[PR_BODY] = email.Body;
				message.Props[0x0C1A001F] = email.SenderName;
				message.Props[0x0C1F001F] = email.SenderAddress;
				message.Props[0x00170003] = email.Importance;
				message.Props[0x002E0003] = email.Sensitivity;
				message.Props[0x0E060040] = DateTime.UtcNow;
				foreach (string to in email.To)
					message.AddRecipient(1, to);
				foreach (string cc in email.CC)
					message.AddRecipient(2, cc);
				foreach (KeyValuePair<string, byte[]> file in email.Attachments)
				{
					MapiAttach attach = message.CreateAttach();
					attach.Props[PR_ATTACH_FILENAME] = file.Key;
					attach.Props[PR_ATTACH_DATA] = file.Value;
				}
			}
		}

		/// <summary>
		/// Receives an SMS: it is stored in the SMS Inbox, and its entry id goes as WM_COPYDATA to
		/// every window titled MAPIMessageIntercept_...
		/// </summary>
		public static void ReceiveSms(string sender, string body)
		{
			byte[] id;
			lock (Sync)
			{
				MapiMessage message = new MapiMessage(Store("SMS").Folder("Inbox"));
				message.Props[0x0E070003] = 0;
				message.Props[0x001A001F] = "IPM.SMStext";
				message.Props[0x0C1A001F] = sender;
				message.Props[0x0C1F001F] = sender;
				message.Props[PR_BODY] = body;
				message.Props[0x0E060040] = DateTime.UtcNow;
				id = message.EntryId;
			}
			SendCopyData(WindowManager.Find("MAPIMessageIntercept_", true), 0, id);
		}

		private static void SendCopyData(List<IntPtr> windows, int dwData, byte[] data)
		{
			InTheHand.WindowsCE.Forms.NativeMethods.COPYDATASTRUCT copyData = new InTheHand.WindowsCE.Forms.NativeMethods.COPYDATASTRUCT();
			copyData.dwData = (IntPtr)dwData;
			copyData.cbData = data.Length;
			copyData.lpData = Marshal.AllocHGlobal(Math.Max(data.Length, 1));
			Marshal.Copy(data, 0, copyData.lpData, data.Length);
			IntPtr lParam = Marshal.AllocHGlobal(Marshal.SizeOf(copyData));
			Marshal.StructureToPtr(copyData, lParam, false);
			foreach (IntPtr window in windows)
				WindowManager.Send(window, 0x4A, IntPtr.Zero, lParam);
			Marshal.FreeHGlobal(lParam);
			Marshal.FreeHGlobal(copyData.lpData);
		}

		private static MapiStore AddStore(string name, string transport, string incomingServer, string outgoingServer)
		{
			MapiStore store = new MapiStore();
			store.Props[PR_DISPLAY_NAME] = name;
			store.Props[0x3400000B] = false;
			store.Props[0x8117001F] = transport;
			store.Props[0x8125001F] = incomingServer;
			store.Props[0x8126001F] = outgoingServer;
			store.Root = new MapiFolder(store, null, "IPM_SUBTREE");
			store.Props[0x35E00102] = store.Root.EntryId;
			for (int i = 0; i < SpecialFolders.Length; i++)
				store.Props[SpecialFolderTags[i]] = new MapiFolder(store, store.Root, SpecialFolders[i]).EntryId;
			stores.Add(store);
			return store;
		}

		private static MapiStore Store(string name)
		{
			MapiStore store = stores.Find(delegate (MapiStore s) { return (string)s.Props[PR_DISPLAY_NAME] == name; });
			if (store == null)
				throw new ArgumentException("No such account: " + name, "name");
			return store;
		}

		[UnmanagedCallersOnly]
		private static unsafe int Logon(IntPtr* lppSession)
		{
			*lppSession = Add(new MapiSession(), "IMAPISession");
			return S_OK;
		}

		private static MapiProps FindEntry(object cb, object id)
		{
			MapiProps found;
			byte[] bytes = Bytes(Addr(id), Int(cb));
			return bytes.Length == 16 && entries.TryGetValue(new Guid(bytes), out found) ? found : null;
		}

		/// <summary>Writes an SPropValue array (16 bytes each) in one MAPI buffer; a missing property is a PT_ERROR.</summary>
		private static IntPtr WriteProps(uint[] tags, Func<uint, object> get)
		{
			IntPtr array;
			Native.MAPIAllocateBuffer(16 * Math.Max(tags.Length, 1), out array);
			for (int i = 0; i < tags.Length; i++)
			{
				IntPtr at = array + 16 * i;
				uint tag = tags[i];
				object value = get(tag);
				if (value == null)
				{
					tag = (tag & 0xFFFF0000) | 0x000A;
					value = MAPI_E_NOT_FOUND;
				}
				Marshal.WriteInt32(at, (int)tag);
				Marshal.WriteInt64(at, 8, 0);
				switch (tag & 0xFFFF)
				{
					case 0x0003:
					case 0x000A:
						Marshal.WriteInt32(at, 8, (int)value);
						break;
					case 0x000B:
						Marshal.WriteInt32(at, 8, (bool)value ? 1 : 0);
						break;
					case 0x0040:
						Marshal.WriteInt64(at, 8, ((DateTime)value).ToFileTimeUtc());
						break;
					case 0x001F:
						byte[] text = Encoding.Unicode.GetBytes((string)value + "\0");
						Marshal.WriteInt32(at, 8, More(array, text).ToInt32());
						break;
					case 0x0102:
						Marshal.WriteInt32(at, 8, ((byte[])value).Length);
						Marshal.WriteInt32(at, 12, More(array, (byte[])value).ToInt32());
						break;
				}
			}
			return array;
		}

		private static IntPtr More(IntPtr root, byte[] data)
		{
			IntPtr p;
			Native.MAPIAllocateMore(Math.Max(data.Length, 1), root, out p);
			Marshal.Copy(data, 0, p, data.Length);
			return p;
		}

		/// <summary>Reads an SPropValue; the value is null for a type the store does not keep.</summary>
		private static object ReadProp(IntPtr at, out uint tag)
		{
			tag = (uint)Marshal.ReadInt32(at);
			switch (tag & 0xFFFF)
			{
				case 0x0003:
					return Marshal.ReadInt32(at, 8);
				case 0x000B:
					return Marshal.ReadInt16(at, 8) != 0;
				case 0x0040:
					return DateTime.FromFileTimeUtc(Marshal.ReadInt64(at, 8));
				case 0x001F:
					return Marshal.PtrToStringUni((IntPtr)Marshal.ReadInt32(at, 8));
				case 0x0102:
					return Bytes((IntPtr)Marshal.ReadInt32(at, 12), Marshal.ReadInt32(at, 8));
				default:
					return null;
			}
		}

		/// <summary>Reads a count-prefixed tag array.</summary>
		private static uint[] Tags(object arg)
		{
			IntPtr p = Addr(arg);
			uint[] tags = new uint[Marshal.ReadInt32(p)];
			for (int i = 0; i < tags.Length; i++)
				tags[i] = (uint)Marshal.ReadInt32(p, 4 + 4 * i);
			return tags;
		}

		/// <summary>An object with properties: GetProps, OpenProperty, SetProps and DeleteProps.</summary>
		private class MapiProps : DeviceObject
		{
			internal readonly Dictionary<uint, object> Props = new Dictionary<uint, object>();
			internal readonly byte[] EntryId;
			internal readonly int ObjectType;

			internal MapiProps(int objectType, bool withEntryId)
			{
				this.ObjectType = objectType;
				if (withEntryId)
				{
					EntryId = Guid.NewGuid().ToByteArray();
					entries[new Guid(EntryId)] = this;
				}
			}

			internal virtual object Get(uint tag)
			{
				object value;
				if (tag == PR_ENTRYID)
					return EntryId;
				return Props.TryGetValue(tag, out value) ? value : null;
			}

			internal override int Call(string view, int offset, object[] a)
			{
				switch (offset)
				{
					case 20: // GetProps
						uint[] tags = Tags(a[0]);
						Out(a[2], tags.Length);
						Out(a[3], WriteProps(tags, Get));
						return S_OK;
					case 28: // OpenProperty
						uint tag = (uint)Int(a[0]);
						int flags = Int(a[3]);
						object value = Get(tag);
						if (value == null && (flags & 3) == 0)
							return MAPI_E_NOT_FOUND;
						byte[] data = value == null || (flags & 2) != 0 ? new byte[0] : value is string ? Encoding.Unicode.GetBytes((string)value) : (byte[])value;
						Out(a[4], Add(new MapiStream(this, tag, data), "IStream"));
						return S_OK;
					case 32: // SetProps
						IntPtr props = Addr(a[1]);
						for (int i = 0; i < Int(a[0]); i++)
						{
							uint setTag;
							object setValue = ReadProp(props + 16 * i, out setTag);
							if (setValue != null)
								Props[setTag] = setValue;
						}
						return S_OK;
					case 36: // DeleteProps
						foreach (uint deleted in Tags(a[0]))
							Props.Remove(deleted);
						return S_OK;
					default:
						return CallMore(offset, a);
				}
			}

			internal virtual int CallMore(int offset, object[] a)
			{
				return E_NOTIMPL;
			}
		}

		/// <summary>A property opened as an IStream; what is written is kept at once.</summary>
		private sealed class MapiStream : DeviceObject
		{
			private readonly MapiProps owner;
			private readonly uint tag;
			private readonly MemoryStream data = new MemoryStream();

			internal MapiStream(MapiProps owner, uint tag, byte[] initial)
			{
				this.owner = owner;
				this.tag = tag;
				data.Write(initial, 0, initial.Length);
				data.Position = 0;
			}

			internal override int Call(string view, int offset, object[] a)
			{
				switch (offset)
				{
					case 12: // Read
						byte[] buffer = new byte[Int(a[1])];
						int read = data.Read(buffer, 0, buffer.Length);
						Marshal.Copy(buffer, 0, Addr(a[0]), read);
						Out(a[2], read);
						return S_OK;
					case 16: // Write
						data.Write(Bytes(Addr(a[0]), Int(a[1])), 0, Int(a[1]));
						Out(a[2], Int(a[1]));
						owner.Props[tag] = (tag & 0xFFFF) == 0x001F ? (object)Encoding.Unicode.GetString(data.ToArray()) : data.ToArray();
						return S_OK;
					case 20: // Seek
						Out(a[2], data.Seek(Convert.ToInt64(a[0]), (SeekOrigin)Int(a[1])));
						return S_OK;
					case 32: // Commit
						return S_OK;
					default:
						return E_NOTIMPL;
				}
			}
		}

		/// <summary>A live view of rows; each row gives its properties by tag.</summary>
		private sealed class MapiTable : DeviceObject
		{
			private readonly Func<List<Func<uint, object>>> source;
			private uint[] columns;
			private int cursor;

			internal MapiTable(Func<List<Func<uint, object>>> source, params uint[] columns)
			{
				this.source = source;
				this.columns = columns;
			}

			internal override int Call(string view, int offset, object[] a)
			{
				List<Func<uint, object>> rows = source();
				switch (offset)
				{
					case 28: // SetColumns
						columns = Tags(a[0]);
						return S_OK;
					case 36: // GetRowCount
						Out(a[1], rows.Count);
						return S_OK;
					case 40: // SeekRow from the beginning, the cursor or the end
						int origin = Int(a[0]) == 0 ? 0 : Int(a[0]) == 2 ? rows.Count : cursor;
						cursor = Math.Max(0, Math.Min(rows.Count, origin + Int(a[1])));
						return S_OK;
					case 76: // QueryRows: an SRowSet, 12 bytes a row
						int count = Math.Max(0, Math.Min(Int(a[0]), rows.Count - cursor));
						IntPtr set;
						Native.MAPIAllocateBuffer(4 + 12 * count, out set);
						Marshal.WriteInt32(set, count);
						for (int i = 0; i < count; i++)
						{
							Marshal.WriteInt32(set, 4 + 12 * i, 0);
							Marshal.WriteInt32(set, 8 + 12 * i, columns.Length);
							Marshal.WriteInt32(set, 12 + 12 * i, WriteProps(columns, rows[cursor + i]).ToInt32());
						}
						cursor += count;
						Out(a[2], set);
						return S_OK;
					default:
						return E_NOTIMPL;
				}
			}
		}

		private static List<Func<uint, object>> Rows<T>(List<T> items) where T : MapiProps
		{
			return items.ConvertAll<Func<uint, object>>(delegate (T item) { return item.Get; });
		}

		private sealed class MapiSession : DeviceObject
		{
			internal override int Call(string view, int offset, object[] a)
			{
				switch (offset)
				{
					case 16: // GetMsgStoresTable
						Out(a[1], Add(new MapiTable(delegate { return Rows(stores); }, PR_ENTRYID, PR_DISPLAY_NAME), "IMAPITable"));
						return S_OK;
					case 20: // OpenMsgStore
						MapiProps store = FindEntry(a[1], a[2]);
						if (!(store is MapiStore))
							return MAPI_E_NOT_FOUND;
						Out(a[5], Add(store, "IMsgStore"));
						return S_OK;
					case 36: // OpenEntry
						return OpenEntry(a);
					case 40: // CompareEntryIDs
						Out(a[5], Bytes(Addr(a[1]), Int(a[0])).AsSpan().SequenceEqual(Bytes(Addr(a[3]), Int(a[2]))) ? 1 : 0);
						return S_OK;
					case 68: // Logoff
						return S_OK;
					default:
						return E_NOTIMPL;
				}
			}
		}

		private static int OpenEntry(object[] a)
		{
			MapiProps entry = FindEntry(a[0], a[1]);
			if (entry == null)
				return MAPI_E_NOT_FOUND;
			Out(a[4], entry.ObjectType);
			Out(a[5], Add(entry, "IUnknown"));
			return S_OK;
		}

		private sealed class MapiStore : MapiProps
		{
			internal MapiFolder Root;

			internal MapiStore()
				: base(1, true)
			{
			}

			internal MapiFolder Folder(string name)
			{
				return Root.Children.Find(delegate (MapiFolder f) { return (string)f.Props[PR_DISPLAY_NAME] == name; });
			}
		}

		private sealed class MapiFolder : MapiProps
		{
			internal readonly MapiStore Store;
			internal readonly MapiFolder Parent;
			internal readonly List<MapiFolder> Children = new List<MapiFolder>();
			internal readonly List<MapiMessage> Messages = new List<MapiMessage>();

			internal MapiFolder(MapiStore store, MapiFolder parent, string name)
				: base(3, true)
			{
				this.Store = store;
				this.Parent = parent;
				Props[PR_DISPLAY_NAME] = name;
				if (parent != null)
					parent.Children.Add(this);
			}

			internal override object Get(uint tag)
			{
				if (tag == 0x0E090102 && Parent != null)
					return Parent.EntryId;
				return base.Get(tag);
			}

			internal override int CallMore(int offset, object[] a)
			{
				switch (offset)
				{
					case 56: // GetContentsTable
						Out(a[1], Add(new MapiTable(delegate { return Rows(Messages); }, PR_ENTRYID, 0x0037001F), "IMAPITable"));
						return S_OK;
					case 60: // GetHierarchyTable
						Out(a[1], Add(new MapiTable(delegate { return Rows(Children); }, PR_ENTRYID, PR_DISPLAY_NAME), "IMAPITable"));
						return S_OK;
					case 64: // OpenEntry
						return OpenEntry(a);
					case 76: // CreateMessage
						MapiMessage created = new MapiMessage(this);
						created.Props[0x0E070003] = 8; // MSGFLAG_UNSENT
						Out(a[2], Add(created, "IMessage"));
						return S_OK;
					case 80: // CopyMessages; MESSAGE_MOVE moves them
						MapiFolder destination = Lookup(Addr(a[2])) as MapiFolder;
						if (destination == null)
							return E_INVALIDARG;
						foreach (MapiMessage message in Listed(a[0]))
							message.CopyTo(destination, (Int(a[5]) & 1) != 0);
						return S_OK;
					case 84: // DeleteMessages
						foreach (MapiMessage message in Listed(a[0]))
							message.Remove();
						return S_OK;
					case 88: // CreateFolder
						string name = (string)a[1];
						if (Children.Exists(delegate (MapiFolder f) { return (string)f.Props[PR_DISPLAY_NAME] == name; }))
							return MAPI_E_COLLISION;
						Out(a[5], Add(new MapiFolder(Store, this, name), "IMAPIFolder"));
						return S_OK;
					case 96: // DeleteFolder
						MapiFolder child = FindEntry(a[0], a[1]) as MapiFolder;
						if (child == null || !Children.Remove(child))
							return MAPI_E_NOT_FOUND;
						return S_OK;
					default:
						return E_NOTIMPL;
				}
			}

			/// <summary>The messages of this folder named by an ENTRYLIST (count, then 32-bit pointer to SBinary entries).</summary>
			private List<MapiMessage> Listed(object list)
			{
				IntPtr p = Addr(list);
				IntPtr binaries = (IntPtr)Marshal.ReadInt32(p, 4);
				List<MapiMessage> found = new List<MapiMessage>();
				for (int i = 0; i < Marshal.ReadInt32(p); i++)
				{
					MapiMessage message = FindEntry(Marshal.ReadInt32(binaries, 8 * i), Marshal.ReadInt32(binaries, 8 * i + 4)) as MapiMessage;
					if (message != null && message.Folder == this)
						found.Add(message);
				}
				return found;
			}
		}

		private sealed class MapiMessage : MapiProps
		{
			internal MapiFolder Folder;
			private readonly List<Dictionary<uint, object>> recipients = new List<Dictionary<uint, object>>();
			private readonly List<MapiAttach> attachments = new List<MapiAttach>();

			internal MapiMessage(MapiFolder folder)
				: base(5, true)
			{
				this.Folder = folder;
				folder.Messages.Add(this);
				Props[0x0E170003] = 0;
				Props[0x30080040] = DateTime.UtcNow;
			}

			internal override object Get(uint tag)
			{
				switch (tag)
				{
					case 0x0E090102: // PR_PARENT_ENTRYID
						return Folder.EntryId;
					case 0x0E1B000B: // PR_HASATTACH
						return attachments.Count > 0;
					case 0x0E080003: // PR_MESSAGE_SIZE
					case 0x81080003:
						int size = Encoding.Unicode.GetByteCount((string)base.Get(PR_BODY) ?? "");
						foreach (MapiAttach attach in attachments)
							size += (int)attach.Get(PR_ATTACH_SIZE);
						return size;
					default:
						return base.Get(tag);
				}
			}

			internal void AddRecipient(int type, string address)
			{
				Dictionary<uint, object> recipient = new Dictionary<uint, object>();
				recipient[PR_RECIPIENT_TYPE] = type;
				recipient[PR_DISPLAY_NAME] = address;
				recipient[PR_EMAIL_ADDRESS] = address;
				recipient[PR_ADDRTYPE] = "SMTP";
				recipients.Add(recipient);
			}

			internal MapiAttach CreateAttach()
			{
				MapiAttach attach = new MapiAttach(attachments.Count == 0 ? 0 : attachments[attachments.Count - 1].Number + 1);
				attachments.Add(attach);
				return attach;
			}

			internal void Remove()
			{
				Folder.Messages.Remove(this);
				entries.Remove(new Guid(EntryId));
			}

			internal void CopyTo(MapiFolder destination, bool move)
			{
				if (move)
				{
					Folder.Messages.Remove(this);
					Folder = destination;
					destination.Messages.Add(this);
					return;
				}
				MapiMessage copy = new MapiMessage(destination);
				foreach (KeyValuePair<uint, object> prop in Props)
					copy.Props[prop.Key] = prop.Value;
				copy.recipients.AddRange(recipients);
				copy.attachments.AddRange(attachments);
			}

			internal override int CallMore(int offset, object[] a)
			{
				switch (offset)
				{
					case 56: // GetAttachmentTable
						Out(a[1], Add(new MapiTable(delegate { return Rows(attachments); }, PR_ATTACH_NUM, PR_ATTACH_FILENAME, PR_ATTACH_SIZE), "IMAPITable"));
						return S_OK;
					case 60: // OpenAttach
						MapiAttach found = attachments.Find(delegate (MapiAttach x) { return x.Number == Int(a[0]); });
						if (found == null)
							return MAPI_E_NOT_FOUND;
						Out(a[3], Add(found, "IAttach"));
						return S_OK;
					case 64: // CreateAttach
						MapiAttach attach = CreateAttach();
						Out(a[2], attach.Number);
						Out(a[3], Add(attach, "IAttach"));
						return S_OK;
					case 68: // DeleteAttach
						return attachments.RemoveAll(delegate (MapiAttach x) { return x.Number == Int(a[0]); }) > 0 ? S_OK : MAPI_E_NOT_FOUND;
					case 72: // GetRecipientTable
						Out(a[1], Add(new MapiTable(delegate { return recipients.ConvertAll<Func<uint, object>>(Getter); }, PR_RECIPIENT_TYPE, PR_DISPLAY_NAME, PR_EMAIL_ADDRESS, PR_ADDRTYPE), "IMAPITable"));
						return S_OK;
					case 76: // ModifyRecipients: an ADRLIST (count, then 12 bytes an entry); MODRECIP_ADD adds, no flag replaces
						if ((Int(a[0]) & 2) == 0)
							recipients.Clear();
						IntPtr list = Addr(a[1]);
						for (int i = 0; i < Marshal.ReadInt32(list); i++)
						{
							IntPtr props = (IntPtr)Marshal.ReadInt32(list, 12 + 12 * i);
							Dictionary<uint, object> recipient = new Dictionary<uint, object>();
							for (int j = 0; j < Marshal.ReadInt32(list, 8 + 12 * i); j++)
							{
								uint tag;
								object value = ReadProp(props + 16 * j, out tag);
								if (value != null)
									recipient[tag] = value;
							}
							recipients.Add(recipient);
						}
						return S_OK;
					case 80: // SubmitMessage: to the store's Outbox
						CopyTo(Folder.Store.Folder("Outbox"), true);
						Props[0x0E070003] = (int)Props[0x0E070003] & ~8;
						return S_OK;
					default:
						return E_NOTIMPL;
				}
			}

			private static Func<uint, object> Getter(Dictionary<uint, object> props)
			{
				return delegate (uint tag)
				{
					object value;
					return props.TryGetValue(tag, out value) ? value : null;
				};
			}
		}

		private sealed class MapiAttach : MapiProps
		{
			internal readonly int Number;

			internal MapiAttach(int number)
				: base(7, false)
			{
				this.Number = number;
				Props[0x37050003] = 1;
			}

			internal override object Get(uint tag)
			{
				if (tag == PR_ATTACH_NUM)
					return Number;
				if (tag == PR_ATTACH_SIZE)
				{
					byte[] data = (byte[])base.Get(PR_ATTACH_DATA);
					return data == null ? 0 : data.Length;
				}
				return base.Get(tag);
			}
		}
	}
}
