/*
 * Holds project-wide settings as properties registered as features of a presentable entity: mold
 * bounds, a gravity vector and a fillet increment. Static methods marked with entity attributes
 * let the persistence layer create, initialize, serialize and deserialize instances. Each of them
 * checks the entity's type and does nothing for other types. Serialize and Deserialize visit the
 * three properties in the same order, and the stored data depends on that order.
 */
using System;
using Ixbera.Main.Binding;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;

namespace Ixbera.Main.Design {
	public sealed class GlobalProperties : PresentableEntity {
		public AlignedBox MoldBounds {
			get => MoldBoundsProperty.Value;
			set => MoldBoundsProperty.Value = value;
		}
		public Real3 GravityVector {
			get => GravityVectorProperty.Value;
			set => GravityVectorProperty.Value = value;
		}
		public double FilletIncrement {
			get => FilletIncrementProperty.Value;
			set => FilletIncrementProperty.Value = value;
		}
		public IPropertyAlignedBox MoldBoundsProperty {
			get;
		}
		public IPropertyReal3 GravityVectorProperty {
			get;
		}
		public IPropertyReal FilletIncrementProperty {
			get;
		}
		[EntityConstruction]
		public static void Create(IEntityConstructionContext context, out IEntity entity) {
			// Returns null for any requested type other than GlobalProperties; otherwise it builds
			// one with the id given by the context.
			entity = context.EntityType == typeof(GlobalProperties) ? new GlobalProperties(context.EntityId) : null;
		}
		[EntityDeserialization]
		public static void Deserialize(IEntityDeserializationContext context, IEntity entity) {
			if(entity is GlobalProperties specializedEntity) {
				context.Deserialize(specializedEntity.MoldBoundsProperty);
				context.Deserialize(specializedEntity.GravityVectorProperty);
				context.Deserialize(specializedEntity.FilletIncrementProperty);
			}
		}
		[EntityInitialization]
		public static void Initialize(IEntityInitializationContext context, IEntity entity) {
			if(entity is GlobalProperties specializedEntity) {
				EntityList entityList;
				entityList = new EntityList();
				// Initialization runs against a new, empty EntityList rather than one taken from
				// the context.
				specializedEntity.Initialize(entityList);
			}
		}
		[EntitySerialization]
		public static void Serialize(IEntitySerializationContext context, IEntity entity) {
			if(entity is GlobalProperties specializedEntity) {
				context.Serialize(specializedEntity.MoldBoundsProperty);
				context.Serialize(specializedEntity.GravityVectorProperty);
				context.Serialize(specializedEntity.FilletIncrementProperty);
			}
		}
		/// <summary>
		/// Without an id, a new one is drawn from a pseudo-random generator.
		/// </summary>
		public GlobalProperties()
			: this(UniqueId.CreateFromPRNG()) {
		}
		public GlobalProperties(UniqueId id) : base(id) {
			IPropertyAlignedBox propertyAlignedBox1;
			IPropertyReal3 propertyReal1;
			PropertyAlignedBox moldBoundsProperty;
			PropertyReal3 gravityVectorProperty;
			PropertyReal filletIncrementProperty;
			moldBoundsProperty = new PropertyAlignedBox() {
				Caption = Format.Caption("MoldBounds")
			};
			// The default mold bounds are the central unit cube scaled by 200, and the default
			// gravity points along -X3.
			moldBoundsProperty.Value = AlignedBox.CentralUnitCube * 200.0;
			propertyAlignedBox1 = moldBoundsProperty;
			gravityVectorProperty = new PropertyReal3() {
				Caption = Format.Caption("GravityVector")
			};
			gravityVectorProperty.Value = Real3.NegativeX3;
			propertyReal1 = gravityVectorProperty;
			// Zero or negative increments coerce to 0, so -0.5 becomes 0; the default is 0.5 mm.
			// The caption is used as given rather than passed through Format.Caption.
			filletIncrementProperty = new PropertyReal() {
				Caption = "FilletIncrement",
				Value = 0.5,
				Coercion = new Func<double, double>((x) => (x > 0) ? x : 0),
				Unit = "mm"
			};
			MoldBoundsProperty = moldBoundsProperty;
			GravityVectorProperty = gravityVectorProperty;
			FilletIncrementProperty = filletIncrementProperty;
			AddFeature(propertyAlignedBox1);
			AddFeature(propertyReal1);
			AddFeature(filletIncrementProperty);
		}
	}
}
