using System.Collections.Generic;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Analysis;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;
using Ixbera.Main.Design;

namespace Ixbera.Main
{
  /// Associates a regular grid with the component data and boundary conditions that characterize
  /// a deformation analysis.

  public class Discretization : PresentableEntity
  {
    /// The regular grid that discretizes the solid domain.

    public RegularGridLayout GridLayout
    {
      // Returns null when no grid has been set or the stored value is not a RegularGridLayout.
      get => GridLayoutProperty.Value as RegularGridLayout;
      private set => GridLayoutProperty.Value = value;
    }

    /// The sequence of interior analysis domains as a dense field of unique identifiers.

    public IDenseDataField<UniqueId> DomainField
    {
      get => DomainFieldProperty.Value as IDenseDataField<UniqueId>;
      private set => DomainFieldProperty.Value = value;
    }

    /// The sequence of interior design subdomains as a dense field of unique identifiers.

    public IDenseDataField<UniqueId> SubdomainField
    {
      get => SubdomainFieldProperty.Value as IDenseDataField<UniqueId>;
      private set => SubdomainFieldProperty.Value = value;
    }

    /// The dense vector field that models the deformation in terms of its components.

    public IDenseVectorField<Real3> DisplacementField
    {
      get => DisplacementFieldProperty.Value as IDenseVectorField<Real3>;
      private set => DisplacementFieldProperty.Value = value;
    }

    /// The dense vector field that characterizes interface conditions between interior
    /// subspaces of the analysis domain.

    public IDenseVectorField<Real3> InterfaceField
    {
      get => InterfaceFieldProperty.Value as IDenseVectorField<Real3>;
      private set => InterfaceFieldProperty.Value = value;
    }

    /// The sequence of volumes of the discretized domain as a dense scalar field.

    public IDenseScalarField<double> VolumeField
    {
      get => VolumeFieldProperty.Value as IDenseScalarField<double>;
      private set => VolumeFieldProperty.Value = value;
    }

    /// The sequence of interior subspaces in the analysis domain as a collection of entities.

    public IEnumerable<IDomain> Domains => DomainList.Filter<IDomain> ();

    /// The sequence of interior design subdomains in the analysis domain.

    public IEnumerable<Subdomain> Subdomains => SubdomainList.Filter<Subdomain> ();

    /// The sequence of interface conditions along interior boundaries between analysis domains.

    public IEnumerable<IInterfaceCondition> Interfaces => InterfaceList.Filter<IInterfaceCondition> ();

    /// The constructor input property that holds an immutable GridLayout entity.

    public IPropertyEntity GridLayoutProperty { get; }

    /// The constructor input property that holds an immutable domain field entity.

    public IPropertyEntity DomainFieldProperty { get; }

    /// The constructor input property that holds an immutable subdomain field entity.

    public IPropertyEntity SubdomainFieldProperty { get; }

    /// The constructor input property that holds an immutable displacement field entity.

    public IPropertyEntity DisplacementFieldProperty { get; }

    /// The constructor input property that holds an immutable interface field entity.

    public IPropertyEntity InterfaceFieldProperty { get; }

    /// The constructor input property that holds an immutable volume field entity.

    public IPropertyEntity VolumeFieldProperty { get; }

    /// The list of persistent domain entities as input or output to the constructor.

    public IEntityList DomainList { get; }

    /// The list of persistent subdomain entities as input or output to the constructor.

    public IEntityList SubdomainList { get; }

    /// The list of persistent interface entities as input or output to the constructor.

    public IEntityList InterfaceList { get; }

    /// The list of persistent boundary entities.

    public IEntityList BoundaryList { get; }

    /// The deserializable class factory that instantiates an empty discretization entity.

    [EntityConstruction]
    public static void Create (IEntityConstructionContext context, out IEntity entity) =>
      entity = (context.EntityType == typeof (Discretization)) ?
        new Discretization (context.EntityId) : null;

    /// Deserializes a discretization entity's features.

    [EntityDeserialization]
    public static void Deserialize (IEntityDeserializationContext context, IEntity entity)
    {
      // The reads here follow the same sequence as the writes in Serialize; a change to one list
      // must be mirrored in the other so each feature is restored from its own stored value.
      if (entity is Discretization target)
      {
        context.Deserialize (target.GridLayoutProperty);
        context.Deserialize (target.DomainFieldProperty);
        context.Deserialize (target.SubdomainFieldProperty);
        context.Deserialize (target.DisplacementFieldProperty);
        context.Deserialize (target.InterfaceFieldProperty);
        context.Deserialize (target.VolumeFieldProperty);
        context.Deserialize (target.DomainList);
        context.Deserialize (target.SubdomainList);
        context.Deserialize (target.InterfaceList);
        context.Deserialize (target.BoundaryList);
      }
    }

    /// Performs post-deserialization initialization of the Discretization entity; the default
    /// implementation does nothing.

    [EntityInitialization]
    public static void Initialize (IEntityInitializationContext context, IEntity entity)
    {
    }

    /// Serializes a discretization entity's features.

    [EntitySerialization]
    public static void Serialize (IEntitySerializationContext context, IEntity entity)
    {
      // Keep this sequence identical to Deserialize. BoundaryList is written even though the
      // public constructor never fills it.
      if (entity is Discretization target)
      {
        context.Serialize (target.GridLayoutProperty);
        context.Serialize (target.DomainFieldProperty);
        context.Serialize (target.SubdomainFieldProperty);
        context.Serialize (target.DisplacementFieldProperty);
        context.Serialize (target.InterfaceFieldProperty);
        context.Serialize (target.VolumeFieldProperty);
        context.Serialize (target.DomainList);
        context.Serialize (target.SubdomainList);
        context.Serialize (target.InterfaceList);
        context.Serialize (target.BoundaryList);
      }
    }

    /// Creates a new discretization entity from its input features.

    public Discretization (RegularGridLayout gridLayout, IDenseDataField<UniqueId> domainField,
      IDenseDataField<UniqueId> subdomainField, IDenseVectorField<Real3> displacementField,
      IDenseVectorField<Real3> interfaceField, IDenseScalarField<double> volumeField,
      IEnumerable<IDomain> domains, IEnumerable<Subdomain> subdomains,
      IEnumerable<IInterfaceCondition> interfaces):
      this (UniqueId.CreateFromPRNG ())
    {
      // The private constructor has already created the property entities, so these setters can
      // write into them. Each getter reads back with "as" and returns null if the stored value is
      // missing or of another type.
      GridLayout = gridLayout;
      DomainField = domainField;
      SubdomainField = subdomainField;
      DisplacementField = displacementField;
      InterfaceField = interfaceField;
      VolumeField = volumeField;

      // The lists start empty, so these calls fill them only with the given items. BoundaryList is
      // never filled here and stays empty unless loaded. Domains, Subdomains and Interfaces filter
      // by type, so entries of other types are silently left out of those views.
      DomainList.Add (domains);
      SubdomainList.Add (subdomains);
      InterfaceList.Add (interfaces);
    }

    /// <summary>
    /// Shared by the public constructor, which makes a fresh random id, and by Create, which reuses
    /// the stored id. Everything that Deserialize reads into must exist before this constructor
    /// returns.
    /// </summary>
    Discretization (UniqueId id): base (id)
    {
      // Each property is marked neither editable nor unlinkable, so its value is fixed once the
      // public constructor or deserialization sets it.
      GridLayoutProperty = new PropertyEntity ()
      {
        Caption = Format.Caption ("GridLayout"), Type = typeof (RegularGridLayout),
        Editable = false, Unlinking = false
      };

      DomainFieldProperty = new PropertyEntity ()
      {
        Caption = Format.Caption ("DomainField"), Type = typeof (IDenseDataField <UniqueId>),
        Editable = false, Unlinking = false
      };

      SubdomainFieldProperty = new PropertyEntity ()
      {
        Caption = Format.Caption ("SubdomainField"), Type = typeof (IDenseDataField <UniqueId>),
        Editable = false, Unlinking = false
      };

      DisplacementFieldProperty = new PropertyEntity ()
      {
        Caption = Format.Caption ("DisplacementField"), Type = typeof (IDenseDataField <Real3>),
        Editable = false, Unlinking = false
      };

      InterfaceFieldProperty = new PropertyEntity ()
      {
        Caption = Format.Caption ("InterfaceField"), Type = typeof (IDenseDataField <Real3>),
        Editable = false, Unlinking = false
      };

      VolumeFieldProperty = new PropertyEntity ()
      {
        Caption = Format.Caption ("VolumeField"), Type = typeof (IDenseDataField <double>),
        Editable = false, Unlinking = false
      };

      // Only the six properties are registered as features; the four entity lists are not.
      AddFeature (GridLayoutProperty);
      AddFeature (DomainFieldProperty);
      AddFeature (SubdomainFieldProperty);
      AddFeature (DisplacementFieldProperty);
      AddFeature (InterfaceFieldProperty);
      AddFeature (VolumeFieldProperty);

      // Lists are created empty here and filled later by the public constructor or by Deserialize.
      DomainList = new EntityList ();
      SubdomainList = new EntityList ();
      InterfaceList = new EntityList ();
      BoundaryList = new EntityList ();
    }
  }
}
