/*
 * Draws one curve as a plot entity: the curve and the editable plot settings (axes, tint, sample
 * count, margin, captions) live in properties, and the mesh is rebuilt lazily. Changes to axes,
 * samples, margin or spline data only set the Modified flag, and UpdateMesh later resamples the
 * curve into the mesh through CurveSampling and clears the flag. OnInitialize subscribes to the
 * curve's spline and caption events and binds the tint to the curve's tint. OnDestroy removes
 * those same subscriptions and clears the mesh, so the two lists must stay paired. Tint changes
 * rewrite the plot-mode surface and wireframe configs at once.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Data;
using ICurve = Ixbera.Main.Data.ICurve;
using ISpline = Ixbera.Main.Data.ISpline;
using Ixbera.Main.Engine;


namespace Ixbera.Main.Plotting
{

// Definition.

public class CurvePlot : RenderableEntity
{

    // Accessors.

    public ICurve Curve
    {
        // The cast uses `as`, so it yields null if the stored value is not an ICurve; the
        // constructor stores a non-null curve with Editable and Mutable set to false.
        get { return CurveProperty.Value as ICurve; }
    }

    public CurveAxis HorizontalAxis
    {
        get { return (CurveAxis)HorizontalAxisProperty.Value; }
        // The enumeration property stores the axis as a ulong, so the enum is cast on both get and
        // set.
        set { HorizontalAxisProperty.Value = (ulong)value; }
    }

    public CurveAxis VerticalAxis
    {
        get { return (CurveAxis)VerticalAxisProperty.Value; }
        set { VerticalAxisProperty.Value = (ulong)value; }
    }

    public Color Tint
    {
        get { return TintProperty.Value; }
        set { TintProperty.Value = value; }
    }

    public ulong Samples
    {
        get { return SamplesProperty.Value; }
        // The constructor's coercion clamps this to 100..10000, so setting 50 stores 100 and
        // setting 20000 stores 10000.
        set { SamplesProperty.Value = value; }
    }

    public double Margin
    {
        get { return MarginProperty.Value; }
        // Coerced to be non-negative, so setting -2 stores 0.
        set { MarginProperty.Value = value; }
    }

    public string ParameterCaptionShort
    {
        get { return ParameterCaptionShortProperty.Value; }
        set { ParameterCaptionShortProperty.Value = value; }
    }

    public string ParameterCaptionLong
    {
        get { return ParameterCaptionLongProperty.Value; }
        set { ParameterCaptionLongProperty.Value = value; }
    }

    public string ValueCaptionShort
    {
        get { return ValueCaptionShortProperty.Value; }
        set { ValueCaptionShortProperty.Value = value; }
    }

    public string ValueCaptionLong
    {
        get { return ValueCaptionLongProperty.Value; }
        set { ValueCaptionLongProperty.Value = value; }
    }

    /// <summary>
    /// Dirty flag for the mesh: the constructor and the change handlers set it, and only UpdateMesh
    /// clears it.
    /// </summary>
    public bool Modified
    {
        get;
        protected set;
    }


    // Properties.

    public IPropertyEntity CurveProperty { get; }
    public IPropertyEnumeration HorizontalAxisProperty { get; }
    public IPropertyEnumeration VerticalAxisProperty { get; }
    public IPropertyColor TintProperty { get; }
    public IPropertyNatural SamplesProperty { get; }
    public IPropertyReal MarginProperty { get; }
    public IPropertyString ParameterCaptionShortProperty { get; }
    public IPropertyString ParameterCaptionLongProperty { get; }
    public IPropertyString ValueCaptionShortProperty { get; }
    public IPropertyString ValueCaptionLongProperty { get; }


    // General methods.

    public virtual void UpdateMesh()
    {
        // With no pending change, the existing mesh is kept as is.
        if (Modified)
        {
            if (Mesh != null)
                CurveSampling.Sample(Curve, Mesh, Samples, Margin, HorizontalAxis, VerticalAxis);

            // The flag is cleared even when Mesh is null, so sampling then waits until another
            // change sets Modified again.
            Modified = false;
        }
    }
    protected override void OnInitialize(IReadOnlyEntityList dependencies)
    {
        base.OnInitialize(dependencies);

        // Only splines raise data-modified events; other curves are watched just for caption
        // changes.
        if (Curve is ISpline spline) spline.Modified += HandleDataModified;
        // Binds the plot tint to the curve's tint property, so the plot takes its colour from the
        // curve.
        TintProperty.Source = Curve.TintProperty;

        Curve.ParameterNameProperty.ValueChanged += HandleCaptionsChanged;
        Curve.ParameterSymbolProperty.ValueChanged += HandleCaptionsChanged;
        Curve.ParameterUnitProperty.ValueChanged += HandleCaptionsChanged;
        Curve.ValueNameProperty.ValueChanged += HandleCaptionsChanged;
        Curve.ValueSymbolProperty.ValueChanged += HandleCaptionsChanged;
        Curve.ValueUnitProperty.ValueChanged += HandleCaptionsChanged;

        // The constructor left Modified true, so this first call samples the curve if a mesh
        // exists.
        UpdateMesh();
    }

    protected override void OnDestroy()
    {
        if (Curve is ISpline spline) spline.Modified -= HandleDataModified;
        // Unbinds the tint from the curve before the event handlers are detached below.
        TintProperty.Source = null;

        Curve.ParameterNameProperty.ValueChanged -= HandleCaptionsChanged;
        Curve.ParameterSymbolProperty.ValueChanged -= HandleCaptionsChanged;
        Curve.ParameterUnitProperty.ValueChanged -= HandleCaptionsChanged;
        Curve.ValueNameProperty.ValueChanged -= HandleCaptionsChanged;
        Curve.ValueSymbolProperty.ValueChanged -= HandleCaptionsChanged;
        Curve.ValueUnitProperty.ValueChanged -= HandleCaptionsChanged;

        Mesh?.Clear();

        base.OnDestroy();
    }

    /// <summary>
    /// For example, symbol "t", name "Time" and unit "s" give "t in s" and "Time in s"; a null or
    /// empty unit leaves just the symbol and the name.
    /// </summary>
    private void UpdateCaptions()
    {
        // prints label without emphasized symbol

        if (!string.IsNullOrEmpty(Curve.ParameterUnit))
        {
            ParameterCaptionShort = $"{Curve.ParameterSymbol} in {Curve.ParameterUnit}";
            ParameterCaptionLong = $"{Curve.ParameterName} in {Curve.ParameterUnit}";
        }
        else
        {
            ParameterCaptionShort = Curve.ParameterSymbol;
            ParameterCaptionLong = Curve.ParameterName;
        }

        if (!string.IsNullOrEmpty(Curve.ValueUnit))
        {
            ValueCaptionShort = $"{Curve.ValueSymbol} in {Curve.ValueUnit}";
            ValueCaptionLong = $"{Curve.ValueName} in {Curve.ValueUnit}";
        }
        else
        {
            ValueCaptionShort = Curve.ValueSymbol;
            ValueCaptionLong = Curve.ValueName;
        }
    }

    private void UpdateSurfaceConfig()
    {
        // In plot mode the surface is unlit and hidden, so the curve is shown only by the
        // wireframe below.
        SurfaceConfig config = GetSurfaceConfig(ViewMode.Plot);

        config.Lighting = LightingMode.Unlit;
        config.Visible = Logical.False;
    }

    private void UpdateWireframeConfig()
    {
        WireframeConfig config = GetWireframeConfig(ViewMode.Plot);

        // Drawn in the current tint with thickness 2, unclipped, opaque and on render layer 101.
        config.Tint = Tint;
        config.Thickness = 2;

        config.Clipped = Logical.False;
        config.Bounding = BoundingMode.None;
        config.Visible = Logical.True;
        config.Blending = BlendingMode.Opaque;
        config.RenderLayer = 101;
    }

    private void HandleDataModified(object sender, SplineModifiedArgs e)
    {
        // invoked when underlying data are modified in some respect

        if (!Application.Instance.DataEvents.Synchronous)
        {
            // When data events are not synchronous, the same call with the same sender and
            // arguments is queued, and Modified is set only once the deferred call runs.
            Application.Instance.DataEvents.Defer<SplineModifiedArgs>(HandleDataModified, sender, e);
        }
        else Modified = true;
    }

    /// <summary>
    /// The axis, samples and margin handlers only mark the mesh dirty; resampling happens on the
    /// next UpdateMesh call.
    /// </summary>
    private void HandleAxisChanged(object sender, ValueChangedArgs<ulong> e)
    {
        // invoked when user interface modifies property

        Modified = true;
    }

    private void HandleTintChanged(object sender, ValueChangedArgs<Color> e)
    {
        // invoked when user interface modifies property

        UpdateSurfaceConfig();
        // Both configs are rewritten so the wireframe picks up the new tint.
        UpdateWireframeConfig();
    }

    private void HandleSamplesChanged(object sender, ValueChangedArgs<ulong> e)
    {
        // invoked when user interface modifies property

        Modified = true;
    }

    private void HandleMarginChanged(object sender, ValueChangedArgs<double> e)
    {
        // invoked when user interface modifies property

        Modified = true;
    }

    private void HandleCaptionsChanged(object sender, ValueChangedArgs<string> e)
    {
        // invoked when underlying data are modified
    }


    // Constructors and destructors.

    public CurvePlot(ICurve curve, CurveAxis horizontalAxis = CurveAxis.ParameterT, CurveAxis verticalAxis = CurveAxis.ValueX) : base()
    {
        // Checked first because the property defaults and the captions below all read from the
        // curve.
        if (curve == null)
            throw new ArgumentNullException(nameof(curve));

        AddFeature(CurveProperty = new PropertyEntity { Caption = "Curve", Type = typeof(ICurve), Value = curve, Editable = false, Mutable = false });
        AddFeature(HorizontalAxisProperty = new PropertyEnumeration { Caption = Format.Caption(nameof(HorizontalAxis)), Type = typeof(CurveAxis), Value = (ulong)horizontalAxis });
        AddFeature(VerticalAxisProperty = new PropertyEnumeration { Caption = Format.Caption(nameof(VerticalAxis)), Type = typeof(CurveAxis), Value = (ulong)verticalAxis });
        AddFeature(TintProperty = new PropertyColor { Caption = "Tint", Value = curve.Tint });
        // Starts at 500 samples, which lies inside the clamp range.
        AddFeature(SamplesProperty = new PropertyNatural { Caption = Format.Caption(nameof(Samples)), Coercion = n => Function.Clamp(n, 100ul, 10000ul), Value = 500 });
        AddFeature(MarginProperty = new PropertyReal { Caption = Format.Caption(nameof(Margin)), Coercion = x => Function.Clamp(x, 0, double.MaxValue), Value = 0 });
        AddFeature(ParameterCaptionShortProperty = new PropertyString { Caption = Format.Caption(nameof(ParameterCaptionShort)) });
        AddFeature(ParameterCaptionLongProperty = new PropertyString { Caption = Format.Caption(nameof(ParameterCaptionLong)) });
        AddFeature(ValueCaptionShortProperty = new PropertyString { Caption = Format.Caption(nameof(ValueCaptionShort)) });
        AddFeature(ValueCaptionLongProperty = new PropertyString { Caption = Format.Caption(nameof(ValueCaptionLong)) });

        // Set before the handlers are attached; the initial values given in AddFeature are
        // assigned before any subscription exists, so no handler runs for them.
        Modified = true;

        HorizontalAxisProperty.ValueChanged += HandleAxisChanged;
        VerticalAxisProperty.ValueChanged += HandleAxisChanged;
        TintProperty.ValueChanged += HandleTintChanged;
        SamplesProperty.ValueChanged += HandleSamplesChanged;
        MarginProperty.ValueChanged += HandleMarginChanged;

        // Captions and render configs are built once here from the curve's current values.
        UpdateCaptions();
        UpdateSurfaceConfig();
        UpdateWireframeConfig();
    }
}

}
