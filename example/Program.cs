using System;
using DeviceStandIn;
using InTheHand.WindowsMobile.PocketOutlook;

// An application that listens for the PIM's "NewContact" command.
using (PimCommand command = new PimCommand("NewContact"))
{
	command.Select += delegate (object sender, PimEventArgs e)
	{
		Console.WriteLine("Select: item type " + e.Type + ", OID " + e.Oid);
	};

	// The device's contacts application sends the command.
	Device.SendPimCommand("NewContact", 4097, (int)ItemType.Contact);
}
