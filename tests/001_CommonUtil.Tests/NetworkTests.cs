/*
 * Checks Network helpers that need no particular network: an IPv4 literal and a speed no adapter
 * has.
 */
using PRIVEVEX.Noah.CommonUtil;
using Xunit;

namespace CommonUtil.Tests
{
    public class NetworkTests
    {
        [Fact]
        public void AnAddressIsReturnedAsItIs()
        {
            Assert.Equal("127.0.0.1", Network.GetIPv4Address("127.0.0.1", false));
        }

        [Fact]
        public void NoAdapterReachesAnEndlessSpeed()
        {
            // No adapter can reach long.MaxValue, so the answer is false.
            Assert.False(Network.IsNetworkAvailable(long.MaxValue));
        }
    }
}
