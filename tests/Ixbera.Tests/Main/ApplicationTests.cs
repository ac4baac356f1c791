using Ixbera.Main;
using Ixbera.Main.Protection;

using Xunit;

namespace Ixbera.Tests.Main
{
	/// <summary>
	/// Tests that reach Application.Instance run apart from the parallel ones: the instance is
	/// created on first access without locking, so that access must happen on one thread.
	/// </summary>
	[CollectionDefinition(nameof(ApplicationTests), DisableParallelization = true)]
	public class ApplicationCollection
	{
	}

	[Collection(nameof(ApplicationTests))]
	public class ApplicationTests
	{
		[Fact]
		public void FeatureCheckPassesEmptyMaskAndRefusesOthersWithoutLicenceSession()
		{
			var application = Application.Instance;

			Assert.Null(application.LicenseSession);
			Assert.True(application.CheckFeature(0));
			Assert.False(application.CheckFeature((ulong)ProductFeatureCode.SculptingToolkit));
			Assert.False(application.CheckFeature((ulong)(ProductFeatureCode.ModulusCalculation | ProductFeatureCode.PluginsAndScripting)));
			Assert.False(application.HasDevelopmentLicense());
		}
	}
}
