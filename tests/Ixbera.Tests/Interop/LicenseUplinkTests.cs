using Ixbera.Interop.Common;

using Xunit;

namespace Ixbera.Tests.Interop
{
	public class LicenseUplinkTests : IClassFixture<NativeStandIns>
	{
		[Fact]
		public void UplinkIsNotAvailableAndOpensNoSession()
		{
			var uplink = new DataProvider().CreateLicenseUplink();

			// The session is requested first, so the null Session shows the request opened none.
			uplink.BeginSession();

			Assert.False(uplink.CheckAvailability());
			Assert.Null(uplink.Session);
		}
	}
}
