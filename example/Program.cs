using System;
using DeviceStandIn;
using InTheHand.WindowsMobile.PocketOutlook;

// An application on the (stand-in) device: it saves a contact, lists the contacts, sends an e-mail
// and listens for the PIM's "NewContact" command.
using (OutlookSession session = new OutlookSession())
{
	Contact contact = new Contact();
	contact.FirstName = "Ann";
	contact.LastName = "Lee";
	contact.FileAs = "Lee, Ann";
	contact.Email1Address = "ann@example.org";
	contact.Update();
	Console.WriteLine("Saved contact " + contact + " with OID " + contact.ItemId);

	foreach (Contact c in session.Contacts.Items)
		Console.WriteLine("Contacts: " + c.FileAs + " <" + c.Email1Address + ">");

	EmailAccount account = session.EmailAccounts[0];
	EmailMessage message = new EmailMessage();
	message.To.Add(new Recipient("Ann Lee", contact.Email1Address));
	message.To.Add(new Recipient("bob@example.org"));
	message.Subject = "Lunch on Friday?";
	message.BodyText = "Shall we meet at noon?";
	message.Send(account);
	Console.WriteLine("Sent from " + account.Name + "; Outbox holds " + account.Outbox.Count + " message(s)");
	Console.WriteLine("Outbox: \"" + account.Outbox.Messages[0].Subject + "\"");

	using (PimCommand command = new PimCommand("NewContact"))
	{
		command.Select += delegate (object sender, PimEventArgs e)
		{
			Console.WriteLine("Select: item type " + e.Type + ", OID " + e.Oid);
		};
		// The device's contacts application sends the command.
		Device.SendPimCommand("NewContact", (int)contact.ItemId.Value, (int)ItemType.Contact);
	}
}
