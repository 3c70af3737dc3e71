/*
 * Immutable notification data: item type, object ID, and a sender that PimDatabase fills with the
 * command name for context menus and leaves empty otherwise.
 */
using System;

namespace InTheHand.WindowsMobile.PocketOutlook
{
	public class PimEventArgs : EventArgs
	{
		ItemType m_type;
		int m_oid;
		string m_sender;
		public PimEventArgs(ItemType type, int oid, string sender)
			:base()
		{
			m_type = type;
			m_oid = oid;
			m_sender = sender;
		}
		public ItemType Type
		{
			get { return m_type; }
		}
		public int Oid
		{
			get { return m_oid; }
		}
		public string Sender
		{
			get { return m_sender; }
		}
	}
}
