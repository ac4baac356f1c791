using System;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Input;
using Ixbera.Base.Math;

using Xunit;

namespace Ixbera.Tests.Base
{
	public class BindingTests
	{
		[Fact]
		public void ValueChangedCarriesOldAndNewValue()
		{
			var property = new PropertyReal { Value = 1.5 };
			ValueChangedArgs<double> args = null;
			property.ValueChanged += (s, e) => args = e;

			property.Value = 2.5;

			Assert.Equal(1.5, args.PreviousValue);
			Assert.Equal(2.5, args.CurrentValue);
			Assert.Equal(2.5.ToString("0.00"), property.Input);
		}

		[Fact]
		public void VectorPropertyKeepsItsComponentsInStep()
		{
			var vector = new PropertyReal2();

			vector.Component2.Value = 4.0;
			Assert.Equal(new Real2(0.0, 4.0), vector.Value);

			vector.Value = new Real2(1.0, 2.0);
			Assert.Equal(1.0, vector.Component1.Value);
			Assert.Equal(2.0, vector.Component2.Value);
		}

		[Fact]
		public void UniqueIdTextRoundTrip()
		{
			var id = UniqueId.CreateFromPRNG();

			Assert.Equal(id, new UniqueId(id.ToString()));
			Assert.Throws<ArgumentException>(() => new UniqueId("not an id"));
		}

		[Fact]
		public void HotkeyIsParsedFromText()
		{
			var hotkey = new Hotkey("Control + Shift + Z");

			Assert.Equal(KeyCode.Z, hotkey.Key);
			Assert.True(hotkey.Has(KeyModifier.Control) && hotkey.Has(KeyModifier.Shift));
			Assert.False(hotkey.Has(KeyModifier.Alt));
			Assert.Equal("Control + Shift + Z", hotkey.ToString());
			Assert.Equal(hotkey, new Hotkey(hotkey.ToString()));
			Assert.Throws<ArgumentException>(() => new Hotkey("Control + Banana"));
		}
	}
}
