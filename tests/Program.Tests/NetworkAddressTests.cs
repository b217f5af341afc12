using System.Net;
using Xunit;

namespace Program.Tests
{
	// The debug console's broadcast address helpers, on addresses the test makes; nothing is sent.
	public class NetworkAddressTests
	{
		[Fact]
		public void SubnetMaskAndBroadcastAddressFollowThePrefixLength()
		{
			IPAddress address = IPAddress.Parse("10.20.37.9");

			Assert.Equal(IPAddress.Parse("255.255.240.0"), address.GetSubnetMask(20));
			Assert.Equal(IPAddress.Parse("10.20.47.255"), address.GetBroadcastAddress(IPAddress.Parse("255.255.240.0")));
			Assert.Null(address.GetSubnetMask(32));
		}
	}
}
