using Xunit;

// The tests share one stand-in device, so they run one at a time.
[CollectionDefinition("Device", DisableParallelization = true)]
public class DeviceCollection
{
}
