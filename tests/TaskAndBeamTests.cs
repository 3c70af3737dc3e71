using System;
using System.Collections.Generic;
using DeviceStandIn;
using InTheHand.WindowsMobile.PocketOutlook;
using Xunit;

[Collection("Device")]
public class TaskAndBeamTests
{
	[Fact]
	public void TasksAreListedAndAnyItemIsFoundById()
	{
		Device.Reset();
		int first = Device.CreateTask();
		int second = Device.CreateTask();
		int appointment = Device.CreateAppointment();
		using (OutlookSession session = new OutlookSession())
		{
			Contact contact = new Contact();
			contact.Update();

			TaskCollection tasks = session.Tasks.Items;
			Assert.Equal(2, tasks.Count);
			Assert.Equal(new ItemId(second), tasks[1].ItemId);
			List<int> oids = new List<int>();
			foreach (Task task in tasks)
				oids.Add((int)task.ItemId.Value);
			Assert.Equal(new[] { first, second }, oids);

			Assert.IsType<Task>(PimItem.FromItemId(new ItemId(first)));
			Assert.IsType<Appointment>(PimItem.FromItemId(new ItemId(appointment)));
			Assert.IsType<Contact>(PimItem.FromItemId(contact.ItemId));
			Assert.Equal(new ItemId(appointment), new Appointment(new ItemId(appointment)).ItemId);
			Assert.Throws<ArgumentException>(delegate { new Task(new ItemId(appointment)); });
			Assert.Throws<ArgumentException>(delegate { new Appointment(contact.ItemId); });
		}
	}

	[Fact]
	public void ItemsAreBeamedOverInfrared()
	{
		Device.Reset();
		int task = Device.CreateTask();
		int appointment = Device.CreateAppointment();
		using (OutlookSession session = new OutlookSession())
		{
			Contact contact = new Contact();
			contact.Update();
			session.Infrared.AddItem(contact);
			session.Infrared.AddItem(new Task(new ItemId(task)));
			session.Infrared.AddItem(new Appointment(new ItemId(appointment)));
			Assert.Equal(3, Device.InfraredQueueCount);
			session.Infrared.Send();

			Assert.Equal(0, Device.InfraredQueueCount);
			Assert.Equal(new[] {
				new KeyValuePair<int, int>((int)contact.ItemId.Value, (int)ItemType.Contact),
				new KeyValuePair<int, int>(task, (int)ItemType.Task),
				new KeyValuePair<int, int>(appointment, (int)ItemType.Appointment) }, Device.Beamed);
		}
	}
}
