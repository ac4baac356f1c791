using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Math;
using Ixbera.Interop.Analysis;
using Ixbera.Interop.Common;

using Xunit;

namespace Ixbera.Tests.Interop
{
	public class AnalysisComputationTests : IClassFixture<NativeStandIns>
	{
		/// <summary>
		/// The volumetric hotspot detection, set up as the solution's hotspot menu does it: the
		/// stand-in finds each listed domain's cell of highest modulus, its segment being the whole
		/// domain (cells of 10 × 10 × 10 here).
		/// </summary>
		[Fact]
		public void VolumetricHotspotIsTheDomainsCellOfHighestModulus()
		{
			var provider = new DataProvider();
			var bounds = AlignedBox.FromLimits(Real3.Zero, new Real3(40, 30, 20));
			var resolution = new Natural3(4, 3, 2);
			var modulus = provider.CreateDenseScalarFieldReal(bounds, resolution, 0.0);
			var domains = provider.CreateDenseDataFieldUniqueId(bounds, resolution, UniqueId.Nil);
			var casting = UniqueId.CreateFromPRNG();
			domains[5] = domains[6] = domains[18] = casting;
			modulus[5] = 2.0;
			modulus[6] = 3.0;
			modulus[23] = 9.0;

			var detection = new ComputationModule().CreateVolumetricHotspotDetection();
			detection.FieldModulus = modulus;
			detection.FieldDomains = domains;
			detection.AddDomainId(casting);
			var task = detection.StartComputation();
			task.Await();

			Assert.Equal(TaskResult.Success, task.Result);
			Assert.Equal(1ul, detection.HotspotCount);
			Assert.Equal(new Natural3(2, 1, 0), detection.GetHotspot(0));
			Assert.Equal(3000.0, detection.GetHotspotSegmentVolume(0));
			Assert.Equal(3000.0, detection.DomainVolume);
		}
	}
}
