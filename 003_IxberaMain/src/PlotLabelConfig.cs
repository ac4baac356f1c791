/*
 * Holds a plot label's display settings as six property objects, each created in the constructor
 * with a caption and a default value and registered with the base entity through AddFeature. The
 * public typed properties are thin wrappers that read and write the Value of those objects, so
 * both paths see the same data. The two format modes are stored as ulong values and cast to and
 * from their enums.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;

namespace Ixbera.Main
{
	public sealed class PlotLabelConfig : PresentableEntity
	{
		/// <summary>
		/// The ulong underlying type lets each member convert directly to the ulong Value that
		/// IPropertyEnumeration holds.
		/// </summary>
		public enum PrecisionFormatMode : ulong
		{
			Fixed      = 0UL,
			Dynamic    = 1UL
		}

		public enum NumericFormatMode : ulong
		{
			Decimal      = 0UL,
			Scientific   = 1UL
		}

		public Color Tint
		{
			get { return TintProperty.Value; }
			set { TintProperty.Value = value; }
		}

		public ulong DecimalPlaces
		{
			get { return DecimalPlacesProperty.Value; }
			set { DecimalPlacesProperty.Value = value; }
		}

		public ulong Offset
		{
			get { return OffsetProperty.Value; }
			set { OffsetProperty.Value = value; }
		}

		public ulong TextSize
		{
			get { return TextSizeProperty.Value; }
			set { TextSizeProperty.Value = value; }
		}

		public NumericFormatMode NumericFormat
		{
			// The cast does not check the stored number, so a Value such as 2UL comes back as an
			// unnamed NumericFormatMode instead of failing.
			get { return (NumericFormatMode)NumericFormatProperty.Value; }
			set { NumericFormatProperty.Value = (ulong)value; }
		}

		public PrecisionFormatMode PrecisionFormat
		{
			get { return (PrecisionFormatMode)PrecisionFormatProperty.Value; }
			set { PrecisionFormatProperty.Value = (ulong)value; }
		}

		#region Properties

		public IPropertyColor TintProperty { get; }

		public IPropertyNatural DecimalPlacesProperty { get; }

		public IPropertyNatural OffsetProperty { get; }

		public IPropertyNatural TextSizeProperty { get; }

		public IPropertyEnumeration NumericFormatProperty { get; }

		public IPropertyEnumeration PrecisionFormatProperty { get; }

		#endregion

		/// <summary>
		/// Each instance gets its id from UniqueId.CreateFromPRNG, and the get-only property slots
		/// can be assigned only here. Each braced block scopes its own local named property, so the
		/// same name can be reused.
		/// </summary>
		public PlotLabelConfig() : base(UniqueId.CreateFromPRNG())
		{
			{
				IPropertyColor property = new PropertyColor()
				{
					Caption = Format.Caption("Tint"),
					Value   = Color.White
				};

				TintProperty = property;
				AddFeature(property);
			}

			{
				IPropertyNatural property = new PropertyNatural()
				{
					Caption      = Format.Caption("DecimalPlaces"),
					Value        = 3UL
				};

				DecimalPlacesProperty = property;
				AddFeature(property);
			}

			{
				IPropertyNatural property = new PropertyNatural()
				{
					Caption      = Format.Caption("Offset"),
					Value        = 0UL
				};

				OffsetProperty = property;
				AddFeature(property);
			}

			{
				IPropertyNatural property = new PropertyNatural()
				{
					Caption      = Format.Caption("TextSize"),
					Value        = 16UL
				};

				TextSizeProperty = property;
				AddFeature(property);
			}

			{
				IPropertyEnumeration property = new PropertyEnumeration()
				{
					Caption      = Format.Caption("NumericFormat"),
					Type         = typeof(NumericFormatMode),
					Value        = 0UL
				};

				NumericFormatProperty = property;
				AddFeature(property);
			}

			{
				IPropertyEnumeration property = new PropertyEnumeration()
				{
					Caption      = Format.Caption("PrecisionFormatMode"),
					Type         = typeof(PrecisionFormatMode),
					Value        = 0UL
				};

				PrecisionFormatProperty = property;
				AddFeature(property);
			}
		}
	}
}
