using System;
using InTheHand.PimStore;
using InTheHand.Runtime.InteropServices;

namespace InTheHand.WindowsMobile.PocketOutlook
{
	/// <summary>
	/// An appointment of the PIM store.
	/// </summary>
	public class Appointment : PimItem
	{
		internal IAppointment appointment;

		/// <summary>
		/// Opens the appointment of this ItemId.
		/// </summary>
		public Appointment(ItemId itemId)
		{
			isAdded = true;
			appointment = Utilities.PoomStore.GetItemFromOid(itemId.poomId) as IAppointment;
			if (appointment == null)
			{
				throw new ArgumentException("Item referred to by ItemId is not an Appointment");
			}
		}

		internal override object ComItem
		{
			get { return appointment; }
		}

		protected override void Dispose(bool disposing)
		{
			if (appointment != null)
			{
				Marshal2.ReleaseComObject(appointment);
				appointment = null;
			}
			base.Dispose(disposing);
		}
	}
}
