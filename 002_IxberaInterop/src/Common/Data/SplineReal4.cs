/*
 * Wraps a native spline whose values are Real4 and forwards evaluation, derivation, integration
 * and copying to the native library through the handle kept in NativeHandle. Every constructor
 * ends in the handle constructor, which hands the upcast handle to the Spline base, keeps the
 * original handle for this class's native calls and looks up the ValueMin and ValueMax property
 * features. ValueMin and ValueMax read and write through those features rather than through native
 * calls. The persistence methods walk the inherited spline properties, the knot list and the two
 * value bounds in one fixed order.
 */
using System.Collections.Generic;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Interop.Common.Binding;
using Ixbera.Main.Data;

namespace Ixbera.Interop.Common.Data;

/// <summary>
/// C# SplineReal4.
/// </summary>
public sealed class SplineReal4 : Spline, ISplineReal4
{
    #region Constructors

    /// <summary>
    /// Spline.
    /// </summary>
    public SplineReal4() : this(Native.Instantiate_A()) {  }

    /// <summary>
    /// Spline.
    /// </summary>
    public SplineReal4(UniqueId id) : this(Native.Instantiate_B(id)) { }

    /// <summary>
    /// Spline.
    /// </summary>
    public SplineReal4(nint nativeHandle) : base(Native.Upcast(nativeHandle))
    {
        // Keep the handle as passed, not the upcast one given to the base, because every Native
        // call here takes the SplineReal4 handle.
        NativeHandle = nativeHandle;

        // The feature is found by the name "ValueMin" from nameof, so renaming the ValueMin
        // property changes which feature is looked up.
        ValueMinProperty = FindFeature<PropertyReal4>(nameof(ValueMin));
        ValueMaxProperty = FindFeature<PropertyReal4>(nameof(ValueMax));
    }

    /// <summary>
    /// Static Constructor
    /// </summary>
    static SplineReal4()
    {
        // Runs once, before the type is first used, so the registry can wrap a native handle under
        // the key "SplineReal4" by calling Create.
        SharedTypeRegistry.RegisterFactory("SplineReal4", Create);
    }

    /// <summary>
    /// Creates an instance from a native handle.
    /// </summary>
    private static SharedObject Create(nint nativeHandle) => new SplineReal4(nativeHandle);

    #endregion

    #region Dynamic Library Interface

    /// <summary>
    /// Native methods.
    /// </summary>
    private static class Native
    {
        //! Prefix for native functions.
        public const string TypePrefix = "Ixbera_Common_Data_SplineReal4_";

        /// <summary>
        /// Takes the spline parameter t as a double and returns the four-component value at that
        /// point.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Evaluate")]
        public static extern Real4 Evaluate(nint handleSelf, double t);

        [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Derive")]
        public static extern Real4 Derive(nint handleSelf, double t);

        /// <summary>
        /// Takes the two parameter bounds t0 and t1 of the integration range.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Integrate")]
        public static extern Real4 Integrate(nint handleSelf, double t0, double t1);

        /// <summary>
        /// The second handle may be zero, since the managed CopyFrom passes IntPtr.Zero for a null
        /// source.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "CopyFrom")]
        public static extern void CopyFrom(nint handleSelf, nint handleSource);

        [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "CopyTo")]
        public static extern void CopyTo(nint handleSelf, nint handleTarget);

        [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate_A")]
        public static extern nint Instantiate_A();

        [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Instantiate_B")]
        public static extern nint Instantiate_B(UniqueId id);

        [System.Runtime.InteropServices.DllImport("Ixbera.Common.dll", EntryPoint = TypePrefix + "Upcast")]
        public static extern nint Upcast(nint handleSelf);
    }

    /// <summary>
    /// The handle to the instance.
    /// </summary>
    public nint NativeHandle { get; }

    #endregion
    
    #region ValueMin

    /// <summary>
    /// Property to get.
    /// </summary>
    public IPropertyReal4 ValueMinProperty { get; }

    /// <summary>
    /// The value to get or set.
    /// </summary>
    public Real4 ValueMin
    {
        // Reads go to the property feature found in the constructor, not to a native spline call.
        get => ValueMinProperty.Value;
        set => ValueMinProperty.Value = value;
    }

    #endregion

    #region ValueMax

    /// <summary>
    /// Property to get.
    /// </summary>
    public IPropertyReal4 ValueMaxProperty { get; }

    /// <summary>
    /// The value to get or set.
    /// </summary>
    public Real4 ValueMax
    {
        // Same pattern as ValueMin, backed by the feature found by the name "ValueMax".
        get => ValueMaxProperty.Value;
        set => ValueMaxProperty.Value = value;
    }

    #endregion


    #region Knots

    /// <summary>
    /// All knots.
    /// </summary>
    public IEnumerable<ISplineKnotReal4> Knots
    {
        // An iterator, so KnotList is walked afresh on each enumeration and later knot changes
        // show up in the next pass.
        get
        {
            // Entries of KnotList that are not ISplineKnotReal4 are skipped silently rather than
            // causing an error.
            foreach (var entity in KnotList)
                if (entity is ISplineKnotReal4)
                    yield return (ISplineKnotReal4)entity;
        }
    }

    #endregion

    #region Evaluation

    /// <summary>
    /// Evaluates the spline.
    /// </summary>
    public Real4 Evaluate(double t) => Native.Evaluate(NativeHandle, t);


    /// <summary>
    /// Derives to the spline.
    /// </summary>
    public Real4 Derive(double t) => Native.Derive(NativeHandle, t);


    /// <summary>
    /// Integrates the spline.
    /// </summary>
    public Real4 Integrate(double t0, double t1) => Native.Integrate(NativeHandle, t0, t1);


    /// <summary>
    /// Copies the values from another spline.
    /// </summary>
    public void CopyFrom(ISplineReal4 source) => Native.CopyFrom(NativeHandle, source?.NativeHandle ?? System.IntPtr.Zero);


    /// <summary>
    /// Copies the values to another spline.
    /// </summary>
    public void CopyTo(ISplineReal4 target) => Native.CopyTo(NativeHandle, target?.NativeHandle ?? System.IntPtr.Zero);

    #endregion

    #region Persistence

    /// <summary>
    /// Create the entity from context information.
    /// </summary>
    [EntityConstruction]
    public static void Create(IEntityConstructionContext context, out IEntity entity)
    {
        // Returns null for any other entity type, so the persistence system can try other
        // construction methods; a match is built from the stored id through Instantiate_B.
        if (context.EntityType == typeof(SplineReal4))
            entity = new SplineReal4(context.EntityId);
        else
            entity = null;
    }


    /// <summary>
    /// Deserializes the entity from a stream.
    /// </summary>
    [EntityDeserialization]
    public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
    {
        // Entities of any other type are left untouched.
        if (entity is SplineReal4 typedEntity)
        {
            // Shared spline properties come first, then KnotList, then the two value bounds;
            // Serialize writes the same fourteen items in the same order, so a change to one list
            // needs the same change in the other.
            context.Deserialize(typedEntity.ParameterMinProperty);
            context.Deserialize(typedEntity.ParameterMaxProperty);
            context.Deserialize(typedEntity.ParameterSymbolProperty);
            context.Deserialize(typedEntity.ParameterNameProperty);
            context.Deserialize(typedEntity.ParameterUnitProperty);
            context.Deserialize(typedEntity.ValueSymbolProperty);
            context.Deserialize(typedEntity.ValueNameProperty);
            context.Deserialize(typedEntity.ValueUnitProperty);
            context.Deserialize(typedEntity.TintProperty);
            context.Deserialize(typedEntity.InterpolationProperty);
            context.Deserialize(typedEntity.ExtrapolationProperty);
            context.Deserialize(typedEntity.KnotList);
            // The bounds follow the knot list, matching the position where Serialize writes them.
            context.Deserialize(typedEntity.ValueMinProperty);
            context.Deserialize(typedEntity.ValueMaxProperty);
        }
    }


    /// <summary>
    /// Initializes the entity.
    /// </summary>
    [EntityInitialization]
    public static void Initialize(IEntityInitializationContext context, IEntity entity)
    {
    }


    /// <summary>
    /// Serializes the entity to a stream.
    /// </summary>
    [EntitySerialization]
    public static void Serialize(IEntitySerializationContext context, IEntity entity)
    {
        // Entities of any other type are ignored, the same as in Deserialize.
        if (entity is SplineReal4 typedEntity)
        {
            // This order must stay in step with the reads in Deserialize, item for item.
            context.Serialize(typedEntity.ParameterMinProperty);
            context.Serialize(typedEntity.ParameterMaxProperty);
            context.Serialize(typedEntity.ParameterSymbolProperty);
            context.Serialize(typedEntity.ParameterNameProperty);
            context.Serialize(typedEntity.ParameterUnitProperty);
            context.Serialize(typedEntity.ValueSymbolProperty);
            context.Serialize(typedEntity.ValueNameProperty);
            context.Serialize(typedEntity.ValueUnitProperty);
            context.Serialize(typedEntity.TintProperty);
            context.Serialize(typedEntity.InterpolationProperty);
            context.Serialize(typedEntity.ExtrapolationProperty);
            context.Serialize(typedEntity.KnotList);
            context.Serialize(typedEntity.ValueMinProperty);
            context.Serialize(typedEntity.ValueMaxProperty);
        }
    }

    #endregion
}
