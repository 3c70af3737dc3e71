using System;
using System.Runtime.InteropServices;
using InTheHand.MAPI;

namespace InTheHand.WindowsMobile.PocketOutlook
{
	/// <summary>
	/// A sender or recipient of a message.
	/// </summary>
	public class Recipient
	{
		private string name;
		private string address;

		/// <summary>
		/// Creates a recipient of this address, named by it.
		/// </summary>
		public Recipient(string address)
			: this(address, address)
		{
		}

		/// <summary>
		/// Creates a recipient of this name and address.
		/// </summary>
		public Recipient(string name, string address)
		{
			this.name = name;
			this.address = address;
		}

		/// <summary>
		/// The display name.
		/// </summary>
		public string Name
		{
			get { return name; }
		}

		/// <summary>
		/// The e-mail address or phone number.
		/// </summary>
		public string Address
		{
			get { return address; }
		}

		/// <summary>
		/// Writes this recipient's properties into MAPI memory chained to the recipient list.
		/// </summary>
		/// <param name="propId">The number of properties written.</param>
		/// <returns>The property array.</returns>
		internal IntPtr ToHGlobal(IntPtr recipientList, RecipientCollectionType type, out int propId, string addressType)
		{
			propId = 4;
			IntPtr props = NativeMethods.ReAllocMapi(recipientList, 16 * propId);
			Marshal.WriteInt32(props, 0, (int)MessageProperty.RecipientType);
			Marshal.WriteInt32(props, 8, (int)type);
			WriteString(recipientList, props, 1, MessageProperty.DisplayName, name);
			WriteString(recipientList, props, 2, MessageProperty.EmailAddress, address);
			WriteString(recipientList, props, 3, MessageProperty.AddressType, addressType);
			return props;
		}

		private static void WriteString(IntPtr recipientList, IntPtr props, int index, MessageProperty tag, string value)
		{
			IntPtr text = NativeMethods.ReAllocMapi(recipientList, (value.Length + 1) * 2);
			Marshal.Copy(value.ToCharArray(), 0, text, value.Length);
			Marshal.WriteInt16(text, value.Length * 2, 0);
			Marshal.WriteInt32(props, index * 16, (int)tag);
			Marshal.WriteInt32(props, index * 16 + 8, text.ToInt32());
		}
	}
}
