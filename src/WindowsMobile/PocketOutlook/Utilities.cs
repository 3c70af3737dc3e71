using System;
using System.Runtime.InteropServices;
using System.Text;
using InTheHand.MAPI;
using Microsoft.WindowsCE.Forms;

namespace InTheHand.WindowsMobile.PocketOutlook
{
	internal static class Utilities
	{
		/// <summary>
		/// The command message the map application listens for.
		/// </summary>
		internal const string FindOnMapCommand = "FindOnMap";

		[DllImport("coredll.dll")]
		private static extern int RegisterWindowMessage(string name);

		/// <summary>
		/// The application's open session, or a new one.
		/// </summary>
		internal static OutlookSession PoomStore
		{
			get
			{
				if (OutlookSession.msess == null)
				{
					new OutlookSession();
				}
				return (OutlookSession)OutlookSession.msess;
			}
		}

		/// <summary>
		/// Whether the device runs Windows Mobile 5 or later.
		/// </summary>
		internal static bool IsMagneto
		{
			get { return Environment.OSVersion.Version.Major >= 5; }
		}

		internal static string QuotedPrintableEncode(string text)
		{
			StringBuilder sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(text))
			{
				if ((b >= 33 && b <= 126 && b != '=') || b == ' ')
					sb.Append((char)b);
				else
					sb.Append("=" + b.ToString("X2"));
			}
			return sb.ToString();
		}

		/// <summary>
		/// Asks the map application to show the item.
		/// </summary>
		internal static void FindOnMap(int oid, ItemType type)
		{
			Microsoft.WindowsCE.Forms.Message message = Microsoft.WindowsCE.Forms.Message.Create((IntPtr)0xFFFF, RegisterWindowMessage(FindOnMapCommand.ToLower()), (IntPtr)oid, (IntPtr)(int)type);
			MessageWindow.SendMessage(ref message);
		}
	}

	internal static class MAPIUtilities
	{
		/// <summary>
		/// The application's open session, or a new one.
		/// </summary>
		internal static OutlookSession MessageStore
		{
			get { return Utilities.PoomStore; }
		}

		/// <summary>
		/// Gets a property, or null if the object lacks it.
		/// </summary>
		internal static object GetSingleProperty(IMAPIProp obj, uint propTag)
		{
			Property[] props = obj.GetProperties(new uint[] { propTag });
			if (props.Length == 0 || props[0].PropertyType == MessagePropertyType.Error)
				return null;
			return props[0].Value;
		}

		internal static void SetSingleProperty(IMAPIProp obj, uint propTag, object value)
		{
			Property property = new Property((MessageProperty)propTag);
			property.Value = value;
			obj.SetProperties(new Property[] { property });
		}

		internal static string GetMessageBody(IMessage message)
		{
			return message.GetMessageBody();
		}

		internal static void SetMessageBody(IMessage message, string body)
		{
			message.SetMessageBody(body);
		}

		/// <summary>
		/// Reads the next row of a table; an empty array when there is none.
		/// </summary>
		internal static PropertyValue[] GetSingleRow(IMAPITable table)
		{
			Row[] rows = table.QueryRows(1);
			if (rows.Length == 0)
				return new PropertyValue[0];
			PropertyValue[] values = new PropertyValue[rows[0].Count];
			for (int i = 0; i < values.Length; i++)
				values[i] = new PropertyValue((uint)rows[0][i].PropertyId, rows[0][i].Value);
			return values;
		}
	}
}
