using System;
using System.Collections.Generic;
using System.IO;
using DeviceStandIn;
using InTheHand.WindowsMobile.PocketOutlook;
using Xunit;

[Collection("Device")]
public class ContactTests
{
	private static Contact NewContact(string first, string last)
	{
		Contact contact = new Contact();
		contact.FirstName = first;
		contact.LastName = last;
		contact.FileAs = last + ", " + first;
		contact.Update();
		return contact;
	}

	[Fact]
	public void SessionHandsOnItsFoldersAndAccounts()
	{
		Device.Reset();
		using (OutlookSession session = new OutlookSession())
		{
			Assert.Equal(0, session.Contacts.Items.Count);
			Assert.Equal(0, session.Tasks.Items.Count);
			Assert.NotNull(session.Infrared);
			Assert.Equal("ActiveSync", session.EmailAccounts[0].Name);
			Assert.Equal("SMS", session.SmsAccount.Name);
		}
	}

	[Fact]
	public void SavedContactIsReadBackByItsId()
	{
		Device.Reset();
		ItemId id;
		using (OutlookSession session = new OutlookSession())
		{
			Contact contact = new Contact();
			contact.FirstName = "Ann";
			contact.LastName = "Lee";
			contact.CompanyName = "Example Ltd";
			contact.Email1Address = "ann@example.org";
			contact.MobileTelephoneNumber = "+44 7700 900123";
			contact.HomeAddressCity = "Leeds";
			contact.BusinessAddressStreet = "1 High St";
			contact.OtherAddressCountry = "France";
			contact.Birthday = new DateTime(1980, 5, 17);
			contact.WebPage = new Uri("http://www.example.org/ann");
			contact.Body = "Met at the fair.";
			contact.Categories = "Business";
			contact.BodyInk = new byte[] { 9, 8, 7 };
			contact.Update();
			id = contact.ItemId;
			Assert.NotEqual(0, (int)id.Value);
			Assert.Equal(1, Device.PimItemCount((int)ItemType.Contact));
		}
		using (OutlookSession session = new OutlookSession())
		{
			Contact contact = new Contact(id);
			Assert.Equal("Ann", contact.FirstName);
			Assert.Equal("Lee", contact.LastName);
			Assert.Equal("Example Ltd", contact.CompanyName);
			Assert.Equal("ann@example.org", contact.Email1Address);
			Assert.Equal("+44 7700 900123", contact.MobileTelephoneNumber);
			Assert.Equal("Leeds", contact.HomeAddressCity);
			Assert.Equal("1 High St", contact.BusinessAddressStreet);
			Assert.Equal("France", contact.OtherAddressCountry);
			Assert.Equal("", contact.JobTitle);
			Assert.Equal(new DateTime(1980, 5, 17), contact.Birthday);
			Assert.Equal(DateTime.MinValue, contact.Anniversary);
			Assert.Equal(new Uri("http://www.example.org/ann"), contact.WebPage);
			Assert.Equal("Met at the fair.", contact.Body);
			Assert.Equal("Business", contact.Categories);
			Assert.Equal(new byte[] { 9, 8, 7 }, contact.BodyInk);
			Assert.Throws<ArgumentException>(delegate { new Contact(new ItemId(12345)); });
		}
	}

	[Fact]
	public void UnsetFieldsAndWebPageWithoutScheme()
	{
		Device.Reset();
		using (OutlookSession session = new OutlookSession())
		{
			Contact contact = new Contact();
			Assert.Null(contact.WebPage);
			Assert.Equal(DateTime.MinValue, contact.Birthday);
			Assert.Empty(contact.BodyInk);
			contact.WebPage = new Uri("www.example.org", UriKind.Relative);
			contact.Update();
			Assert.Equal("http://www.example.org/", new Contact(contact.ItemId).WebPage.ToString());
		}
	}

	[Fact]
	public void ContactsFolderListsItsContacts()
	{
		Device.Reset();
		using (OutlookSession session = new OutlookSession())
		{
			NewContact("Ann", "Lee");
			NewContact("Bob", "Ray");
			ContactCollection items = session.Contacts.Items;
			Assert.Equal(2, items.Count);
			Assert.Equal("Ray", items[1].LastName);
			List<string> names = new List<string>();
			foreach (Contact contact in items)
				names.Add(contact.ToString());
			Assert.Equal(new[] { "Lee, Ann", "Ray, Bob" }, names);
			Assert.Throws<ArgumentOutOfRangeException>(delegate { Contact none = items[2]; });
		}
	}

	[Fact]
	public void ContactIsUpdatedCopiedAndDeleted()
	{
		Device.Reset();
		using (OutlookSession session = new OutlookSession())
		{
			Contact contact = new Contact(NewContact("Ann", "Lee").ItemId);
			contact.JobTitle = "Engineer";
			contact.Update();
			Assert.Equal("Engineer", new Contact(contact.ItemId).JobTitle);

			Contact copy = contact.Copy();
			copy.Update();
			Assert.NotEqual(contact.ItemId, copy.ItemId);
			Assert.Equal("Engineer", new Contact(copy.ItemId).JobTitle);
			Assert.Equal(2, session.Contacts.Items.Count);

			session.Contacts.Items[0].Delete();
			Assert.Equal(1, session.Contacts.Items.Count);
			Assert.Equal(copy.ItemId, session.Contacts.Items[0].ItemId);
		}
	}

	[Fact]
	public void ContactIsSavedAsVCard()
	{
		Device.Reset();
		string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".vcf");
		using (OutlookSession session = new OutlookSession())
		{
			Contact contact = new Contact();
			contact.FirstName = "Ann";
			contact.LastName = "Lee";
			contact.FileAs = "Lee, Ann";
			contact.CompanyName = "Example Ltd";
			contact.Department = "Sales";
			contact.JobTitle = "Engineer";
			contact.Body = "Tea=yes\r\nCake";
			contact.HomeTelephoneNumber = "0113 496 0000";
			contact.MobileTelephoneNumber = "07700 900123";
			contact.BusinessFaxNumber = "0113 496 0001";
			contact.OfficeLocation = "Floor 2";
			contact.BusinessAddressStreet = "1 High St";
			contact.BusinessAddressCity = "Leeds";
			contact.BusinessAddressState = "Yorks";
			contact.BusinessAddressPostalCode = "LS1 1AA";
			contact.BusinessAddressCountry = "UK";
			contact.HomeAddressStreet = "2 Low Rd";
			contact.HomeAddressCity = "York";
			contact.WebPage = new Uri("http://www.example.org/");
			contact.Birthday = new DateTime(1980, 5, 17);
			contact.Email1Address = "ann@example.org";
			contact.Update();
			contact.SaveAs(path);
			Assert.Throws<IOException>(delegate { contact.SaveAs(path); });
		}
		string[] lines = File.ReadAllLines(path);
		File.Delete(path);
		Assert.Equal(new[] {
			"BEGIN:VCARD", "VERSION:2.1", "N:Lee;Ann", "FN:Lee, Ann", "ORG:Example Ltd;Sales", "TITLE:Engineer",
			"NOTE;ENCODING=QUOTED-PRINTABLE:Tea=3Dyes=0D=0ACake",
			"TEL;HOME;VOICE:0113 496 0000", "TEL;CELL;VOICE:07700 900123", "TEL;WORK;FAX:0113 496 0001",
			"ADR;WORK:;Floor 2;1 High St;Leeds;Yorks;LS1 1AA;UK",
			"LABEL;WORK;ENCODING=QUOTED-PRINTABLE:Floor 2=0D=0A1 High St=0D=0ALeeds, Yorks LS1 1AA=0D=0AUK",
			"ADR;HOME:;;2 Low Rd;York;;;", "LABEL;HOME;ENCODING=QUOTED-PRINTABLE:2 Low Rd=0D=0AYork,  =0D=0A",
			"URL;WORK:http://www.example.org/", "BDAY:19800517", "EMAIL;PREF;INTERNET:ann@example.org", "END:VCARD" }, lines);
	}

	[Fact]
	public void FindOnMapReachesTheMapWithTheContact()
	{
		Device.Reset();
		using (OutlookSession session = new OutlookSession())
		using (PimCommand map = new PimCommand("FindOnMap"))
		{
			PimEventArgs received = null;
			map.Select += delegate (object sender, PimEventArgs e) { received = e; };
			Contact contact = NewContact("Ann", "Lee");
			contact.FindOnMap();
			Assert.Equal(ItemType.Contact, received.Type);
			Assert.Equal((int)contact.ItemId.Value, received.Oid);
		}
	}
}
