using System.Collections.Generic;
using System.Threading;
using DeviceStandIn;
using InTheHand.WindowsMobile.PocketOutlook;
using InTheHand.WindowsMobile.PocketOutlook.MessageInterception;
using Xunit;

[Collection("Device")]
public class SmsTests
{
	[Fact]
	public void SmsFoldersAreListedAddedAndRemoved()
	{
		Device.Reset();
		using (OutlookSession session = new OutlookSession())
		{
			SmsMessageFolderCollection folders = session.SmsAccount.Folders;
			Assert.Equal(5, folders.Count);
			Assert.Equal("Inbox", folders[0].Name);
			Assert.Equal("Outbox", folders["Outbox"].Name);

			folders.AddNew("Saved");
			folders.AddNew("Family").SubFolders.AddNew("Mum");
			List<string> names = new List<string>();
			foreach (SmsMessageFolder folder in (System.Collections.IEnumerable)folders)
				names.Add(folder.Name);
			Assert.Equal(new[] { "Inbox", "Drafts", "Outbox", "Sent Items", "Deleted Items", "Saved", "Family" }, names);
			Assert.Equal("Mum", folders["Family"].SubFolders[0].Name);

			folders.Remove(folders["Saved"]);
			folders.RemoveAt(5);
			Assert.Equal(5, folders.Count);
			Assert.Null(folders["Family"]);
		}
	}

	private static SmsMessage Intercept(InterceptionAction action, bool useFormThread, out int inboxCount)
	{
		Device.Reset();
		using (OutlookSession session = new OutlookSession())
		using (MessageInterceptor interceptor = new MessageInterceptor(action, useFormThread))
		{
			interceptor.MessageCondition = new MessageCondition(MessageProperty.Body, MessagePropertyComparisonType.Contains, "CODE", false);
			List<SmsMessage> received = new List<SmsMessage>();
			ManualResetEvent arrived = new ManualResetEvent(false);
			interceptor.MessageReceived += delegate (object sender, MessageInterceptorEventArgs e)
			{
				received.Add((SmsMessage)e.Message);
				arrived.Set();
			};

			Device.ReceiveSms("+447700900123", "Hello there");
			Device.ReceiveSms("+447700900456", "Your code is 1234");
			if (useFormThread)
				Device.PumpMessages();
			Assert.True(arrived.WaitOne(10000));
			Thread.Sleep(useFormThread ? 0 : 1200);
			inboxCount = session.SmsAccount.Folders["Inbox"].Count;
			return Assert.Single(received);
		}
	}

	[Fact]
	public void MatchingSmsIsInterceptedOnTheCallersThreadAndKept()
	{
		int inboxCount;
		SmsMessage message = Intercept(InterceptionAction.Notify, true, out inboxCount);
		Assert.Equal("Your code is 1234", message.Body);
		Assert.Equal("+447700900456", message.From.Address);
		Assert.Equal(2, inboxCount);
	}

	[Fact]
	public void MatchingSmsIsInterceptedOnThePumpThreadAndDeleted()
	{
		int inboxCount;
		SmsMessage message = Intercept(InterceptionAction.NotifyAndDelete, false, out inboxCount);
		Assert.Equal("Your code is 1234", message.Body);
		Assert.Equal(1, inboxCount);

		// A handler that stops its own interceptor, on the pump thread, returns.
		using (OutlookSession session = new OutlookSession())
		{
			MessageInterceptor once = new MessageInterceptor(InterceptionAction.Notify, false);
			ManualResetEvent stopped = new ManualResetEvent(false);
			MessageInterceptorEventHandler handler = null;
			handler = delegate { once.MessageReceived -= handler; stopped.Set(); };
			once.MessageReceived += handler;
			Device.ReceiveSms("+447700900789", "Stop");
			Assert.True(stopped.WaitOne(10000));
			Thread.Sleep(1200);
		}
	}
}
