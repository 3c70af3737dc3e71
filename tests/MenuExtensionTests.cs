using System;
using DeviceStandIn;
using InTheHand.WindowsMobile;
using InTheHand.WindowsMobile.PocketOutlook;
using InTheHand.WindowsMobile.PocketOutlook.ContextMenus;
using Xunit;

[Collection("Device")]
public class MenuExtensionTests
{
	[Fact]
	public void PickedItemsReachClickAndTheTransientKeyGoesWithTheLastHandler()
	{
		Device.Reset();
		using (OutlookSession session = new OutlookSession())
		{
			Contact ann = new Contact();
			ann.Update();
			Contact bob = new Contact();
			bob.Update();
			int task = Device.CreateTask();

			MenuExtension menu = new MenuExtension("Send to app", ExtensibleMenu.ContactsMain | ExtensibleMenu.TasksMain);
			PimItem[] selected = null;
			MenuExtensionEventHandler handler = delegate (object sender, MenuExtensionEventArgs e) { selected = e.SelectedItems; };
			menu.Click += handler;
			string id = menu.ApplicationLaunchId;
			Assert.True(MenuExtension.IsApplicationLauncherEnabled(id));

			Device.PickMenuEntry((int)ExtensibleMenu.CalendarMain, "Send to app", (int)ItemType.Appointment, 1);
			Device.PickMenuEntry((int)ExtensibleMenu.ContactsMain, "Send to app", (int)ItemType.Contact, (int)ann.ItemId.Value, (int)bob.ItemId.Value);
			Assert.Null(selected);
			Device.PumpMessages();
			Assert.Equal(2, selected.Length);
			Assert.Equal(ann.ItemId, Assert.IsType<Contact>(selected[0]).ItemId);
			Assert.Equal(bob.ItemId, Assert.IsType<Contact>(selected[1]).ItemId);

			Device.PickMenuEntry((int)ExtensibleMenu.TasksMain, "Send to app", (int)ItemType.Task, task);
			Device.PumpMessages();
			Assert.Equal(new ItemId(task), Assert.IsType<Task>(Assert.Single(selected)).ItemId);

			menu.Click -= handler;
			Assert.False(MenuExtension.IsApplicationLauncherEnabled(id));
			menu.Dispose();

			MenuExtension other = new MenuExtension("Other", ExtensibleMenu.CalendarCard);
			other.Click += handler;
			id = other.ApplicationLaunchId;
			other.Dispose();
			other.Dispose();
			Assert.False(MenuExtension.IsApplicationLauncherEnabled(id));
		}
	}

	[Fact]
	public void ApplicationLauncherIsEnabledLoadedAndDisabled()
	{
		Device.Reset();
		MenuExtension menu = new MenuExtension("Open in app", ExtensibleMenu.ContactsCard);
		menu.EnableApplicationLauncher("MyApp", @"\Program Files\app.exe", "-contact");
		Assert.True(MenuExtension.IsApplicationLauncherEnabled("MyApp"));

		MenuExtension loaded = new MenuExtension("MyApp");
		Assert.Equal("Open in app", loaded.Text);
		Assert.Equal(@"\Program Files\app.exe", loaded.ApplicationToLaunch);
		Assert.Equal("-contact", loaded.ApplicationArguments);
		Assert.Throws<ApplicationLauncherEnableException>(delegate { new MenuExtension("NoSuchApp"); });

		Device.PickMenuEntry((int)ExtensibleMenu.ContactsCard, "Open in app", (int)ItemType.Contact, 4097);
		Assert.Equal(new[] { @"\Program Files\app.exe -contact" }, Device.Launched);

		menu.DisableApplicationLauncher();
		Assert.False(MenuExtension.IsApplicationLauncherEnabled("MyApp"));
		Assert.NotEqual("MyApp", menu.ApplicationLaunchId);
		string transient = menu.ApplicationLaunchId;
		Assert.True(MenuExtension.IsApplicationLauncherEnabled(transient));
		menu.Dispose();
		Assert.False(MenuExtension.IsApplicationLauncherEnabled(transient));
	}
}
