using InTheHand.WindowsMobile.PocketOutlook;
using Xunit;

public class ItemIdTests
{
	[Fact]
	public void PimIdsCompareByNumber()
	{
		ItemId a = new ItemId(12);
		ItemId copy = a.Copy();
		ItemId b = new ItemId(30);

		Assert.True(a == copy);
		Assert.True(a.Equals(copy));
		Assert.True(a != b);
		Assert.False(a == null);
		Assert.True(a.CompareTo(b) < 0);
		Assert.True(b.CompareTo(a) > 0);
		Assert.Equal(0, a.CompareTo(copy));
		Assert.Equal("12", a.ToString());
		Assert.Equal(12, a.Value);
	}
}
