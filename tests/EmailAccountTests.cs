using System.Collections.Generic;
using DeviceStandIn;
using InTheHand.WindowsMobile.PocketOutlook;
using Xunit;

[Collection("Device")]
public class EmailAccountTests
{
	[Fact]
	public void AccountsAreListedWithTheirProperties()
	{
		Device.Reset();
		Device.AddEmailAccount("Work", "IMAP4", "imap.example.org", "smtp.example.org");
		using (OutlookSession session = new OutlookSession())
		{
			EmailAccountCollection accounts = session.EmailAccounts;
			Assert.Equal(2, accounts.Count);
			Assert.Equal("ActiveSync", accounts[0].Name);
			Assert.True(accounts[0].DefaultAccount);
			Assert.Null(accounts["Home"]);
			EmailAccount work = accounts["Work"];
			Assert.Equal("IMAP4", work.Transport);
			Assert.False(work.DefaultAccount);
			Assert.Equal("imap.example.org", work.IncomingServer);

			work.OutgoingServer = "mail.example.org";
			List<string> names = new List<string>();
			foreach (EmailAccount account in (System.Collections.IEnumerable)accounts)
				names.Add(account.Name);
			Assert.Equal(new[] { "ActiveSync", "Work" }, names);
		}
		using (OutlookSession session = new OutlookSession())
		{
			Assert.Equal("mail.example.org", session.EmailAccounts["Work"].OutgoingServer);
		}
	}

	[Fact]
	public void SpecialFoldersHaveNamesCountsAndIds()
	{
		Device.Reset();
		using (OutlookSession session = new OutlookSession())
		{
			EmailAccount account = session.EmailAccounts[0];
			Assert.Equal("Inbox", account.Inbox.Name);
			Assert.Equal("Drafts", account.Drafts.Name);
			Assert.Equal("Outbox", account.Outbox.Name);
			Assert.Equal("Sent Items", account.SentItems.Name);
			Assert.Equal("Deleted Items", account.DeletedItems.Name);
			Assert.Equal(0, account.Inbox.Count);

			Device.DeliverEmail(new Email { Subject = "Hello" });
			Assert.Equal(1, account.Inbox.Count);

			account.Drafts.Name = "Concepts";
			Assert.Equal("Concepts", session.EmailAccounts[0].Folders["Concepts"].Name);
		}
	}

	[Fact]
	public void FolderIdsCompareThroughTheSession()
	{
		Device.Reset();
		using (OutlookSession session = new OutlookSession())
		{
			EmailAccount account = session.EmailAccounts[0];
			ItemId inbox = account.Inbox.ItemId;
			Assert.True(inbox == account.Folders["Inbox"].ItemId);
			Assert.True(inbox != account.Outbox.ItemId);
			Assert.Equal(32, inbox.ToString().Length);
			Assert.Contains(account.Inbox.ItemId, new HashSet<ItemId> { inbox });
			Assert.Equal(0, inbox.CompareTo(account.Inbox.ItemId));
			Assert.NotEqual(0, inbox.CompareTo(new ItemId(new byte[] { 1, 2, 3 })));
		}
	}

	[Fact]
	public void SubfoldersAreAddedFoundAndRemoved()
	{
		Device.Reset();
		using (OutlookSession session = new OutlookSession())
		{
			EmailMessageFolderCollection folders = session.EmailAccounts[0].Folders;
			Assert.Equal(5, folders.Count);
			Assert.Equal("Inbox", folders[0].Name);

			EmailMessageFolderCollection sub = session.EmailAccounts[0].Inbox.SubFolders;
			sub.AddNew("Projects");
			sub.AddNew("Family");
			Assert.Equal(2, sub.Count);
		}
		using (OutlookSession session = new OutlookSession())
		{
			EmailMessageFolderCollection sub = session.EmailAccounts[0].Inbox.SubFolders;
			Assert.Equal("Projects", sub["Projects"].Name);
			sub.Remove(sub["Projects"]);
			sub.RemoveAt(0);
			Assert.Equal(0, sub.Count);
			Assert.Null(sub["Family"]);
		}
	}
}
