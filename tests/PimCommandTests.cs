using DeviceStandIn;
using InTheHand.WindowsMobile.PocketOutlook;
using Xunit;

[Collection("Device")]
public class PimCommandTests
{
	[Fact]
	public void SelectGetsTheTypeAndOidOfItsCommandOnly()
	{
		Device.Reset();
		using (PimCommand command = new PimCommand("NewContact"))
		{
			PimEventArgs received = null;
			command.Select += delegate (object sender, PimEventArgs e) { received = e; };

			Device.SendPimCommand("OtherCommand", 7, (int)ItemType.Task);
			Assert.Null(received);

			Device.SendPimCommand("NEWCONTACT", 4097, (int)ItemType.Contact);
			Assert.Equal(ItemType.Contact, received.Type);
			Assert.Equal(4097, received.Oid);
		}
	}
}
