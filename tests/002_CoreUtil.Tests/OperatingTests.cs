/*
 * Checks that Operating reports no licence status for number 12345: GetStatus is false,
 * RecordStatus is -1, every flag is false and both expiry dates are null.
 */
using CoreHelper;
using Xunit;

namespace CoreUtil.Tests
{
    public class OperatingTests
    {
        [Fact]
        public void WithoutALicenceTheStatusIsTheEmptyRecord()
        {
            var operating = new Operating();

            Assert.False(operating.GetStatus(12345));
            Assert.Equal(-1, operating.RecordStatus());
            Assert.False(operating.IsOK());
            Assert.False(operating.IsBlocked());
            Assert.False(operating.IsSuspicious());
            Assert.Null(operating.ExipreDate());
            Assert.Null(operating.WSIExipreDate());
        }
    }
}
