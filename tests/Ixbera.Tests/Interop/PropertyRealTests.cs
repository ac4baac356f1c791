using Ixbera.Interop.Common.Binding;

using Xunit;

namespace Ixbera.Tests.Interop
{
	public class PropertyRealTests : IClassFixture<NativeStandIns>
	{
		[Fact]
		public void ValueIsStoredAndChangeIsReported()
		{
			var property = new PropertyReal();
			// The −1 starting values show the handler ran; a new property's previous value reads
			// 0.
			double previous = -1, current = -1;
			property.ValueChanged += (s, e) => { previous = e.PreviousValue; current = e.CurrentValue; };

			property.Value = 2.5;

			Assert.Equal(2.5, property.Value);
			Assert.Equal(0.0, previous);
			Assert.Equal(2.5, current);
		}
	}
}
