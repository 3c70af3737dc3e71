using System;
using System.Collections.Generic;
using System.IO;
using DeviceStandIn;
using InTheHand.WindowsMobile.PocketOutlook;
using Xunit;

[Collection("Device")]
public class EmailMessageTests
{
	private static List<string> Addresses(RecipientCollection recipients)
	{
		List<string> addresses = new List<string>();
		foreach (Recipient recipient in recipients)
			addresses.Add(recipient.Address);
		return addresses;
	}

	[Fact]
	public void ComposedMessageIsSavedToDrafts()
	{
		Device.Reset();
		string file = Path.GetTempFileName();
		File.WriteAllBytes(file, new byte[] { 1, 2, 3, 4, 5 });
		using (OutlookSession session = new OutlookSession())
		{
			EmailMessage message = new EmailMessage();
			message.To.Add(new Recipient("Ann", "ann@example.org"));
			message.CC.Add(new Recipient("bob@example.org"));
			message.Bcc.Add(new Recipient("cy@example.org"));
			message.Subject = "Plans";
			message.BodyText = "See the attached plan.";
			message.Importance = Importance.High;
			message.Sensitivity = Sensitivity.Private;
			message.Attachments.Add(new Attachment(file));
			message.Update();

			EmailMessageFolder drafts = session.EmailAccounts[0].Drafts;
			Assert.Equal(1, drafts.Messages.Count);
			EmailMessage saved = drafts.Messages[0];
			Assert.Equal("Plans", saved.Subject);
			Assert.Equal("See the attached plan.", saved.BodyText);
			Assert.Equal(Importance.High, saved.Importance);
			Assert.Equal(Sensitivity.Private, saved.Sensitivity);
			Assert.Equal(new[] { "ann@example.org" }, Addresses(saved.To));
			Assert.Equal(new[] { "bob@example.org" }, Addresses(saved.CC));
			Assert.Equal(new[] { "cy@example.org" }, Addresses(saved.Bcc));
			Assert.Equal(1, saved.Attachments.Count);
			Assert.Equal(Path.GetFileName(file), saved.Attachments[0].Name);
			Assert.Equal(5, saved.Attachments[0].Length);
		}
		File.Delete(file);
		Assert.Throws<ArgumentException>(delegate { new Attachment(file); });
	}

	[Fact]
	public void SentMessagesGoToTheAccountsOutbox()
	{
		Device.Reset();
		Device.AddEmailAccount("Work", "IMAP4", "imap.example.org", "smtp.example.org");
		using (OutlookSession session = new OutlookSession())
		{
			EmailAccount work = session.EmailAccounts["Work"];
			EmailMessage first = new EmailMessage();
			first.To.Add(new Recipient("ann@example.org"));
			first.Subject = "One";
			first.BodyText = "First";
			first.Send(work);

			EmailMessage second = new EmailMessage();
			second.To.Add(new Recipient("bob@example.org"));
			second.Subject = "Two";
			second.BodyText = "Second";
			second.Update();
			second.Send("Work");

			EmailMessage third = new EmailMessage();
			third.Subject = "Three";
			session.EmailAccounts[0].Send(third);

			Assert.Equal(2, work.Outbox.Count);
			Assert.Equal(0, work.Drafts.Count);
			EmailMessage sent = work.Outbox.Messages[0];
			Assert.Equal("One", sent.Subject);
			Assert.Equal("First", sent.BodyText);
			Assert.Equal(new[] { "ann@example.org" }, Addresses(sent.To));
			Assert.Equal("Two", work.Outbox.Messages[1].Subject);
			Assert.Equal(new[] { "bob@example.org" }, Addresses(work.Outbox.Messages[1].To));
			Assert.Equal("Three", session.EmailAccounts[0].Outbox.Messages[0].Subject);
		}
	}

	[Fact]
	public void DeliveredMessagesAreReadWithAllTheirFields()
	{
		Device.Reset();
		Email email = new Email { SenderName = "Ann", SenderAddress = "ann@example.org", To = new[] { "me@example.org" }, CC = new[] { "bob@example.org" }, Subject = "Report", Body = "Attached.", Importance = 0, Sensitivity = 3 };
		email.Attachments["report.txt"] = new byte[] { 65, 66, 67 };
		Device.DeliverEmail(email);
		Device.DeliverEmail(new Email { SenderAddress = "bob@example.org", Subject = "Lunch", Body = "Noon?", Read = true });
		string copy = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".txt");
		using (OutlookSession session = new OutlookSession())
		{
			MessageCollection messages = session.EmailAccounts[0].Inbox.Messages;
			Assert.Equal(2, messages.Count);
			EmailMessage report = messages[0];
			Assert.Equal("Report", report.Subject);
			Assert.Equal("Attached.", report.BodyText);
			Assert.Equal("Ann", report.From.Name);
			Assert.Equal("ann@example.org", report.From.Address);
			Assert.Equal(new[] { "me@example.org" }, Addresses(report.To));
			Assert.Equal(new[] { "bob@example.org" }, Addresses(report.CC));
			Assert.Equal(Importance.Low, report.Importance);
			Assert.Equal(Sensitivity.Confidential, report.Sensitivity);
			Assert.Equal(18 + 3, report.Size);
			Assert.False(report.Read);
			Assert.True(Math.Abs((DateTime.Now - report.Received).TotalMinutes) < 5);
			Assert.Equal(DownloadState.FullItem, report.DownloadState);
			Attachment attachment = report.Attachments[0];
			Assert.Equal("report.txt", attachment.Name);
			Assert.Equal(3, attachment.Length);
			attachment.Save(copy);
			Assert.Equal(new byte[] { 65, 66, 67 }, File.ReadAllBytes(copy));
			Assert.Throws<ArgumentException>(delegate { attachment.Save(copy); });
			Assert.Equal(65, attachment.AttachmentData.ReadByte());

			List<string> subjects = new List<string>();
			foreach (EmailMessage message in messages)
				subjects.Add(message.Subject + (message.Read ? " (read)" : ""));
			Assert.Equal(new[] { "Report", "Lunch (read)" }, subjects);
		}
		File.Delete(copy);
	}

	[Fact]
	public void MessagesAreMovedAndDeleted()
	{
		Device.Reset();
		Device.DeliverEmail(new Email { Subject = "Old" });
		Device.DeliverEmail(new Email { Subject = "Spam" });
		using (OutlookSession session = new OutlookSession())
		{
			EmailAccount account = session.EmailAccounts[0];
			account.Inbox.Messages[0].MoveTo(account.DeletedItems);
			Assert.Equal(1, account.Inbox.Count);
			Assert.Equal("Old", account.DeletedItems.Messages[0].Subject);

			account.Inbox.Messages[0].Delete();
			Assert.Equal(0, account.Inbox.Count);
		}
	}
}
