/*
 * Abstract managed base for native materials, exposing three scalar settings and three
 * temperature-dependent spline properties through named features. The constructor upcasts the
 * native handle for ArchiveEntity and resolves the six property features. It then builds three
 * commands, one per spline, each of which opens a spline editor on that curve. When the instance
 * is a CastingMaterial, the editor also gets horizontal lines at the solidus and liquidus
 * temperatures. Serialization first runs the ArchiveEntity step and then handles the six
 * properties in a fixed order.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Text;
using Ixbera.Main.Analysis;
using Ixbera.Main.Data;
using Ixbera.Main.Design;
using Ixbera.Main.Plotting;
using Ixbera.Interop.Common;
using Ixbera.Interop.Common.Binding;
using Command = Ixbera.Base.Binding.Command;

namespace Ixbera.Interop.Analysis.Data
{
  /// <summary>
  /// Physical material characterized by temperature-dependent thermal properties.
  /// </summary>
  public abstract class Material : ArchiveEntity, IMaterial
  {
    /// <inheriteddoc/>
    public abstract IMaterial Clone();

    /// <inheriteddoc/>
    public IntPtr NativeHandle { get; private set; }

    /// <inheriteddoc/>
    public long DiscretizationRank
    {
      get
      {
        return DiscretizationRankProperty.Value;
      }
      set
      {
        DiscretizationRankProperty.Value = value;
      }
    }

    /// <inheriteddoc/>
    public double InitialTemperature
    {
      get
      {
        return InitialTemperatureProperty.Value;
      }
      set
      {
        InitialTemperatureProperty.Value = value;
      }
    }

    /// <inheriteddoc/>
    public double DefaultDiffusivity
    {
      get
      {
        return DefaultDiffusivityProperty.Value;
      }
      set
      {
        DefaultDiffusivityProperty.Value = value;
      }
    }

    /// <inheriteddoc/>
    public ISplineReal ThermalConductivity
    {
      // There is no setter; the curve is reached and edited as an object, and the getter yields
      // null if the feature's value is not an ISplineReal.
      get
      {
        return ThermalConductivityProperty.Value as ISplineReal;
      }
    }

    /// <inheriteddoc/>
    public ISplineReal VolumetricMassDensity
    {
      get
      {
        return VolumetricMassDensityProperty.Value as ISplineReal;
      }
    }

    /// <inheriteddoc/>
    public ISplineReal SpecificHeatCapacity
    {
      get
      {
        return SpecificHeatCapacityProperty.Value as ISplineReal;
      }
    }

    /// <inheriteddoc/>
    public IPropertyInteger DiscretizationRankProperty { get; private set; }

    /// <inheriteddoc/>
    public IPropertyReal InitialTemperatureProperty { get; private set; }

    /// <inheriteddoc/>
    public IPropertyReal DefaultDiffusivityProperty { get; private set; }

    /// <inheriteddoc/>
    public IPropertyEntity ThermalConductivityProperty { get; private set; }

    /// <inheriteddoc/>
    public IPropertyEntity VolumetricMassDensityProperty { get; private set; }

    /// <inheriteddoc/>
    public IPropertyEntity SpecificHeatCapacityProperty { get; private set; }

    /// <inheriteddoc/>
    public ICommand ShowThermalConductivityCommand { get; private set; }

    /// <inheriteddoc/>
    public ICommand ShowVolumetricMassDensityCommand { get; private set; }

    /// <inheriteddoc/>
    public ICommand ShowSpecificHeatCapacityCommand { get; private set; }

    /// <summary>
    /// Public, but reachable only through a derived type because the class is abstract. Upcast
    /// converts the handle to the one ArchiveEntity takes, while NativeHandle keeps the original.
    /// The feature names are written without spaces and must match exactly for the lookups to find
    /// them.
    /// </summary>
    public Material(IntPtr nativeHandle)
      : base(Native.Upcast(nativeHandle))
    {
      NativeHandle = nativeHandle;

      DiscretizationRankProperty = FindFeature<PropertyInteger>("DiscretizationRank");
      InitialTemperatureProperty = FindFeature<PropertyReal>("InitialTemperature");
      DefaultDiffusivityProperty = FindFeature<PropertyReal>("DefaultDiffusivity");

      ThermalConductivityProperty = FindFeature<PropertyEntity>("ThermalConductivity");
      VolumetricMassDensityProperty = FindFeature<PropertyEntity>("VolumetricMassDensity");
      SpecificHeatCapacityProperty = FindFeature<PropertyEntity>("SpecificHeatCapacity");

      // All three commands need the material database feature. They are added to Features so the
      // UI can find them next to the properties.
      ShowThermalConductivityCommand = new Command()
      {
        Caption = Format.Caption("ThermalConductivity"),
        Glyph = GlyphType.MaterialThermalConductivity,
        Action = ShowThermalConductivity,
        Requirements = 32ul,
      };

      // Each command binds the matching private Show method of this instance as its Action, so a
      // command always edits the curve of the material that created it.
      ShowVolumetricMassDensityCommand = new Command()
      {
        Caption = Format.Caption("VolumetricMassDensity"),
        Glyph = GlyphType.MaterialVolumetricMassDensity,
        Action = ShowVolumetricMassDensity,
        Requirements = 32ul,
      };

      ShowSpecificHeatCapacityCommand = new Command()
      {
        Caption = Format.Caption("SpecificHeatCapacity"),
        Glyph = GlyphType.MaterialSpecificHeatCapacity,
        Action = ShowSpecificHeatCapacity,
        Requirements = 32ul,
      };

      // The commands are added only after the property lookups above, so FindFeature runs on the
      // feature set before the commands join it.
      Features.Add(ShowThermalConductivityCommand);
      Features.Add(ShowVolumetricMassDensityCommand);
      Features.Add(ShowSpecificHeatCapacityCommand);
    }

    /// <summary>
    /// The as-cast picks the case. For a CastingMaterial, the editor gets two horizontal constant
    /// lines as reference marks: one at SolidusTemperature in blue and one at LiquidusTemperature
    /// in red. Any other material opens the editor on the bare curve. Each call opens a new dialog.
    /// </summary>
    private void ShowThermalConductivity()
    {
      var material = this as CastingMaterial;

      if (material != null)
      {
        var solidusLine = new GizmoConstant(material.SolidusTemperature, GizmoConstant.ConstantAxis.Horizontal, Color.FromRGB(64, 160, 255));
        var liquidusLine = new GizmoConstant(material.LiquidusTemperature, GizmoConstant.ConstantAxis.Horizontal, Color.FromRGB(255, 64, 64));

        new DialogSplineEditor(ThermalConductivity, new[] {
          solidusLine,
          liquidusLine}).Open();
      }
      else
      {
        new DialogSplineEditor(ThermalConductivity).Open();
      }
    }

    /// <summary>
    /// Same pattern as ShowThermalConductivity, applied to the density curve.
    /// </summary>
    private void ShowVolumetricMassDensity()
    {
      var material = this as CastingMaterial;

      if (material != null)
      {
        var solidusLine = new GizmoConstant(material.SolidusTemperature, GizmoConstant.ConstantAxis.Horizontal, Color.FromRGB(64, 160, 255));
        var liquidusLine = new GizmoConstant(material.LiquidusTemperature, GizmoConstant.ConstantAxis.Horizontal, Color.FromRGB(255, 64, 64));

        new DialogSplineEditor(VolumetricMassDensity, new[] {
          solidusLine,
          liquidusLine}).Open();
      }
      else
      {
        new DialogSplineEditor(VolumetricMassDensity).Open();
      }
    }

    /// <summary>
    /// Same pattern again for the heat-capacity curve; the solidus and liquidus lines are recreated
    /// on each call.
    /// </summary>
    private void ShowSpecificHeatCapacity()
    {
      var material = this as CastingMaterial;

      if (material != null)
      {
        var solidusLine = new GizmoConstant(material.SolidusTemperature, GizmoConstant.ConstantAxis.Horizontal, Color.FromRGB(64, 160, 255));
        var liquidusLine = new GizmoConstant(material.LiquidusTemperature, GizmoConstant.ConstantAxis.Horizontal, Color.FromRGB(255, 64, 64));

        new DialogSplineEditor(SpecificHeatCapacity, new[] {
          solidusLine,
          liquidusLine}).Open();
      }
      else
      {
        new DialogSplineEditor(SpecificHeatCapacity).Open();
      }
    }

    private static class Native
    {
      /// <summary>
      /// Only Upcast is imported here; Material has no instantiation entry points or construction
      /// hook, since an abstract class is never created directly.
      /// </summary>
      public const string TypePrefix = "Ixbera_Analysis_Data_Material_";
      [DllImport("Ixbera.Analysis.dll", EntryPoint = TypePrefix + "Upcast")]
      public static extern IntPtr Upcast(IntPtr handleSelf);
    }

    #region Serialization

    [EntityDeserialization]
    public static new void Deserialize(IEntityDeserializationContext context, IEntity entity)
    {
      // Base data is read first, then the six properties in exactly the order that Serialize
      // writes them, so both methods must change together.
      ArchiveEntity.Deserialize(context, entity);

      if (entity is Material material)
      {
        context.Deserialize(material.DiscretizationRankProperty);
        context.Deserialize(material.InitialTemperatureProperty);
        context.Deserialize(material.DefaultDiffusivityProperty);

        context.Deserialize(material.ThermalConductivityProperty);
        context.Deserialize(material.VolumetricMassDensityProperty);
        context.Deserialize(material.SpecificHeatCapacityProperty);
      }
    }

    [EntitySerialization]
    public static new void Serialize(IEntitySerializationContext context, IEntity entity)
    {
      // Mirrors Deserialize: ArchiveEntity data first, then the scalars, then the three spline
      // entities. The new modifier hides ArchiveEntity.Serialize instead of overriding it, which
      // is why the base is called explicitly.
      ArchiveEntity.Serialize(context, entity);

      if (entity is Material material)
      {
        context.Serialize(material.DiscretizationRankProperty);
        context.Serialize(material.InitialTemperatureProperty);
        context.Serialize(material.DefaultDiffusivityProperty);

        context.Serialize(material.ThermalConductivityProperty);
        context.Serialize(material.VolumetricMassDensityProperty);
        context.Serialize(material.SpecificHeatCapacityProperty);
      }
    }

    #endregion Serialization
  }
}
