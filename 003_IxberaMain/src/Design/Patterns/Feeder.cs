using System;
using System.Linq;
using MathNet.Numerics.LinearAlgebra;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Data.Persistence;
using Ixbera.Base.Math;
using Ixbera.Base.Text;

namespace Ixbera.Main.Design.Patterns
{
	/// <summary>
	/// Feeder interface abstract base class.
	/// </summary>
	public abstract class Feeder : Link
	{
		#region Properties

		/// <summary>
		/// Gets the kernel builder implementating the feeder.
		/// </summary>
		public IFeederBuilder Builder
		{
			// Returns null when the builder held by BuilderProperty does not implement
			// IFeederBuilder, so callers that dereference it assume a feeder builder was passed at
			// construction.
			get { return this.BuilderProperty.Value as IFeederBuilder; }
			private set { this.BuilderProperty.Value = value; }
		}

		/// <summary>
		/// Gets or sets the module faktor of a part to determine the optimum feeder modulus.
		/// </summary>
		public Double PartModulus
		{
			get { return this.PartModulusProperty.Value; }
			set { this.PartModulusProperty.Value = value; }
		}

		/// <summary>
		/// Gets or sets the module factor offset of the feeding neck to calculate the feeding efficiency.
		/// </summary>
		public Double HeadModulusFactor
		{
			get { return this.HeadModulusFactorProperty.Value; }
			set { this.HeadModulusFactorProperty.Value = value; }
		}

		/// <summary>
		/// Gets or sets the modulus factor offset of the feeding head with respect to the feeding neck.
		/// </summary>
		public Double NeckModulusFactor
		{
			get { return this.NeckModulusFactorProperty.Value; }
			set { this.NeckModulusFactorProperty.Value = value; }
		}

		/// <summary>
		/// Gets or sets the feeding head's parting height, that is the ratio of the seperation height of the
		/// original volume and the total height of the feeding head.
		/// </summary>
		public Double PartingRatio
		{
			get { return this.PartingRatioProperty.Value; }
			set { this.PartingRatioProperty.Value = value; }
		}

		/// <summary>
		/// Gets or sets the ellipsoid height ratio where the ellipsoid's head centroid resides.
		/// </summary>
		public Double HeightRatio
		{
			get { return this.HeightRatioProperty.Value; }
			set { this.HeightRatioProperty.Value = value; }
		}

		/// <summary>
		/// Gets or sets the determination of a vertical projection of the feeding neck through the body's
		/// centroid. The value should be 1 for neckmodulus only, or lower explicit values for the calculation
		/// by Rudowski.
		/// </summary>
		public Double VerticalNeckRatio
		{
			get { return this.VerticalNeckRatioProperty.Value; }
			set { this.VerticalNeckRatioProperty.Value = value; }
		}

		/// <summary>
		/// Gets or sets the feeding efficiency of the feeder.
		/// </summary>
		public Double FeedingEfficiency
		{
			get { return this.FeedingEfficiencyProperty.Value; }
			set { this.FeedingEfficiencyProperty.Value = value; }
		}

		/// <summary>
		/// Gets or sets the adapted/actual modulus to counter the varying modulus on the height of a part except for cylinder.
		/// </summary>
		public Double ActualModulus
		{
			get { return this.ActualModulusProperty.Value; }
			set { this.ActualModulusProperty.Value = value; }
		}

		/// <summary>
		/// Gets or sets the volume of the feeding head of the feeder according to the modulus factor.
		/// </summary>
		public Double HeadVolume
		{
			get { return this.HeadVolumeProperty.Value; }
			set { this.HeadVolumeProperty.Value = value; }
		}

		/// <summary>
		/// Gets the modulus property.
		/// </summary>
		public IPropertyReal PartModulusProperty
		{
			get;
		}

		/// <summary>
		/// Gets the modulus factor property.
		/// </summary>
		public IPropertyReal HeadModulusFactorProperty
		{
			get;
		}

		/// <summary>
		/// Gets the modulus factor offset property.
		/// </summary>
		public IPropertyReal NeckModulusFactorProperty
		{
			get;
		}

		/// <summary>
		/// Gets the parting height property.
		/// </summary>
		public IPropertyReal PartingRatioProperty
		{
			get;
		}

		/// <summary>
		/// Gets the ellipsoid height ratio property.
		/// </summary>
		public IPropertyReal HeightRatioProperty
		{
			get;
		}

		/// <summary>
		/// Gets the vertical neck ratio property.
		/// </summary>
		public IPropertyReal VerticalNeckRatioProperty
		{
			get;
		}

		/// <summary>
		/// Gets the feeding efficiency property.
		/// </summary>
		public IPropertyReal FeedingEfficiencyProperty
		{
			get;
		}

		/// <summary>
		/// Gets the adapted/actual modulus property.
		/// </summary>
		public IPropertyReal ActualModulusProperty
		{
			get;
		}

		/// <summary>
		/// Gets the volume property.
		/// </summary>
		public IPropertyReal HeadVolumeProperty
		{
			get;
		}

		#endregion

		#region Methods

		/// <inheritdoc/>
		protected override void OnInitialize(IReadOnlyEntityList dependencies)
		{
			// The base initialization runs before subscribing so that handlers are only attached
			// once the link is set up.
			base.OnInitialize(dependencies);
			this.SubscribeEvents();
		}

		/// <inheritdoc/>
		protected override void OnDestroy()
		{
			// Handlers are detached before the base teardown so no change notification reaches a
			// destroyed feeder.
			this.UnsubscribeEvents();
			base.OnDestroy();
		}

		/// <inheritdoc/>
		protected override void UpdateBuilder()
		{
			base.UpdateBuilder();
			// Without an open project there are no profiles to look up, and the builder keeps the
			// values it was last given.
			var project = Application.Instance.ProjectManager.CurrentData;
			if (project == null)
				return;
			// The kernel builder has exactly four profile slots; interfaces beyond the fourth are
			// ignored, though ProfilesSize still reports the full count. For example, five
			// interfaces fill Profile0 to Profile3 and set ProfilesSize to 5.
			var profiles = project.Data.FindInterfaces(this).ToArray();            
			for (Int32 i = 0, c = profiles.Length; i < c; ++i) {
				if (i == 0) this.Builder.Profile0 = profiles[i].Data;
				if (i == 1) this.Builder.Profile1 = profiles[i].Data;
				if (i == 2) this.Builder.Profile2 = profiles[i].Data;
				if (i == 3) this.Builder.Profile3 = profiles[i].Data;
			}
			// FeedingEfficiency, ActualModulus and HeadVolume are not handed to the builder; only
			// the modulus factors and ratios are.
			this.Builder.PartModulus = this.PartModulus;
			this.Builder.HeadModulusFactor = this.HeadModulusFactor;
			this.Builder.NeckModulusFactor = this.NeckModulusFactor;
			this.Builder.FilletIncrement = this.FilletIncrement;
			this.Builder.PartingRatio = this.PartingRatio;
			this.Builder.HeightRatio = this.HeightRatio;
			this.Builder.VerticalNeckRatio = this.VerticalNeckRatio;
			this.Builder.ProfilesSize = profiles.Length;
			this.Builder.Position = this.Vertex.Position;
		}

		/// <summary>
		/// Reads the properties of the given source feeder and assigns them to the target feeder
		/// </summary>
		/// <param name="source">The source feeder</param>
		/// <param name="target">The target</param>
		public static void CopyProperties(Feeder source, Feeder target)
		{
			// FeedingEfficiency and HeadVolume are not copied, so a copy keeps its own values for
			// these.
			target.PartModulus = source.PartModulus;
			target.HeadModulusFactor = source.HeadModulusFactor;
			target.NeckModulusFactor = source.NeckModulusFactor;
			target.PartingRatio = source.PartingRatio;
			target.HeightRatio = source.HeightRatio;
			target.VerticalNeckRatio = source.VerticalNeckRatio;
			target.ActualModulus = source.ActualModulus;
		}

		#endregion

		#region Events

		/// <summary>
		/// Subscribes to the events.
		/// </summary>
		private void SubscribeEvents()
		{
			// Part modulus and head modulus factor feed the neck offset, so they also mark the
			// linked profiles and their paths dirty; the other ratios only mark this feeder.
			this.PartModulusProperty.ValueChanged += this.HandleOffsetPropertiesChanged;
			this.HeadModulusFactorProperty.ValueChanged += this.HandleOffsetPropertiesChanged;
			this.NeckModulusFactorProperty.ValueChanged += this.HandlePropertyChanged;
			this.PartingRatioProperty.ValueChanged += this.HandlePropertyChanged;
			this.HeightRatioProperty.ValueChanged += this.HandlePropertyChanged;
			this.VerticalNeckRatioProperty.ValueChanged += this.HandlePropertyChanged;
           }

		/// <summary>
		/// Unsubscribes from the events.
		/// </summary>
		private void UnsubscribeEvents()
		{
			// This must mirror SubscribeEvents handler for handler, otherwise a stale delegate
			// keeps the feeder reachable from its properties.
			this.PartModulusProperty.ValueChanged -= this.HandleOffsetPropertiesChanged;
			this.HeadModulusFactorProperty.ValueChanged -= this.HandleOffsetPropertiesChanged;
			this.NeckModulusFactorProperty.ValueChanged -= this.HandlePropertyChanged;
			this.PartingRatioProperty.ValueChanged -= this.HandlePropertyChanged;
			this.HeightRatioProperty.ValueChanged -= this.HandlePropertyChanged;
			this.VerticalNeckRatioProperty.ValueChanged -= this.HandlePropertyChanged;
        }

		/// <summary>
		/// Called when the property changed.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void HandlePropertyChanged(Object sender, EventArgs e)
		{
			this.Modified = true;
		}

		/// <summary>
		/// Called when any of the properties that influence the feeder's premises 
		/// or offset changes.
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void HandleOffsetPropertiesChanged(Object sender, EventArgs e)
		{
			// With no current project the change is dropped entirely, and even this feeder is not
			// marked modified.
			var project = Application.Instance.ProjectManager.CurrentData;
			if (project == null)
				return;
			this.Modified = true;
			// Every profile interfacing this feeder, and its path, is flagged so that the offset
			// from GetOffset is recalculated.
			foreach (var ifac in project.Data.FindInterfaces(this)) {
				ifac.Modified = true;
				ifac.Path.Modified = true;
			}
		}

		#endregion

		#region Persistence

		/// <summary>
		/// Deserilaizes the specified <see cref="IEntity"/> instance using the specified <see cref="IEntityDeserializationContext"/>.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="entity">The entity.</param>
		[EntityDeserialization]
		public static void Deserialize(IEntityDeserializationContext context, IEntity entity)
		{
			// The base link data is read first so the stream position matches the order Serialize
			// wrote it in.
			Link.Deserialize(context, entity);
			if (entity is Feeder instance) {
				context.Deserialize(instance.PartModulusProperty);
				context.Deserialize(instance.HeadModulusFactorProperty);
				context.Deserialize(instance.NeckModulusFactorProperty);
				context.Deserialize(instance.PartingRatioProperty);
				// Files whose manifest build is below 2581 carry no feeding efficiency, so reading
				// it there would shift every later property; the default of 18 remains.
				if (context.Manifest.Version.Build >= 2581)
					context.Deserialize(instance.FeedingEfficiencyProperty);
				context.Deserialize(instance.HeightRatioProperty);
				context.Deserialize(instance.VerticalNeckRatioProperty);
			}
		}

		/// <summary>
		/// Serilaizes the specified <see cref="IEntity"/> instance using the specified <see cref="IEntitySerializationContext"/>.
		/// </summary>
		/// <param name="context">The context.</param>
		/// <param name="entity">The entity.</param>
		[EntitySerialization]
		public static void Serialize(IEntitySerializationContext context, IEntity entity)
		{
			Link.Serialize(context, entity);
			if (entity is Feeder instance) {
				// The write order must match the read order in Deserialize exactly, since
				// properties are read positionally.
				context.Serialize(instance.PartModulusProperty);
				context.Serialize(instance.HeadModulusFactorProperty);
				context.Serialize(instance.NeckModulusFactorProperty);
				context.Serialize(instance.PartingRatioProperty);
				context.Serialize(instance.FeedingEfficiencyProperty);
				context.Serialize(instance.HeightRatioProperty);
				context.Serialize(instance.VerticalNeckRatioProperty);
			}
		}

		#endregion

		#region Constructors / Destruction

		/// <summary>
		/// Initializes a new instance of the <see cref="Feeder"/> class.
		/// using a randomly generated identifier.
		/// </summary>
		/// <param name="builder">The mutating builder.</param>
		protected Feeder(IPatternBuilder builder)
			: this(UniqueId.CreateFromPRNG(), builder)
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="Feeder"/> class.
		/// using the specified identifier.
		/// </summary>
		/// <param name="id">The override identifier.</param>
		/// <param name="builder">The mutating builder.</param>
		protected Feeder(UniqueId id, IPatternBuilder builder)
			: base(id, builder)
		{
			// Init feeder modulus property.
			IPropertyReal property;
			// Values below 0.05 are raised to 0.05, so the modulus never reaches zero and the
			// offset product stays non-zero.
			property = new PropertyReal() { Caption = "PartModulus", Coercion = x => x >= 0.05 ? x : 0.05, Value = 0.3, Unit = "cm" };
			this.PartModulusProperty = property as IPropertyReal;
			this.AddFeature((property as IFeature));

			// Init feeder modulus factor property.
			property = new PropertyReal() { Caption = "HeadModulusFactor", Coercion = x => x >= 0.5 ? x : 0.5, Value = 1.2, Unit = "  " };
			this.HeadModulusFactorProperty = property as IPropertyReal;
			this.AddFeature((property as IFeature));

			// Init feeder modulus factor offset property.
			property = new PropertyReal() { Caption = "NeckModulusFactor", Coercion = x => x >= 0.5 ? x : 0.5, Value = 1.1, Unit = "  " };
			this.NeckModulusFactorProperty = property as IPropertyReal;
			this.AddFeature((property as IFeature));

			// Init parting height property.
			property = new PropertyReal() { Caption = "PartingRatio", Coercion = x => Function.Clamp(x, 0, 100), Decrement = x => x - 1.0, Increment = x => x + 1.0, Precision = 0, Value = 50, Unit = "%" };
			this.PartingRatioProperty = property as IPropertyReal;
			this.AddFeature((property as IFeature));

			// Init height ratio property.
			property = new PropertyReal() { Caption = "HeightRatio", Coercion = x => Function.Clamp(x, 0, 100), Decrement = x => x - 1.0, Increment = x => x + 1.0, Precision = 0, Value = 0, Unit = "%" };
			this.HeightRatioProperty = property as IPropertyReal;
			this.AddFeature((property as IFeature));

			// Init vertical neck projectio ratio property.
			property = new PropertyReal() { Caption = "VerticalNeckRatio", Coercion = x => Function.Clamp(x, 0, 100), Decrement = x => x - 1.0, Increment = x => x + 1.0, Precision = 0, Value = 50, Unit = "%" };
			this.VerticalNeckRatioProperty = property as IPropertyReal;
			this.AddFeature((property as IFeature));

			// Init feeding efficiency property.
			property = new PropertyReal() { Caption = Format.Caption("FeedingEfficiency"), Precision = 0, Unit = "%", Decrement = x => x - 1.0, Increment = x => x + 1.0, Coercion = x => Function.Clamp(x, 0, 100), Value = 18 };
			this.FeedingEfficiencyProperty = property as IPropertyReal;
			this.AddFeature((property as IFeature));

			// Init adapted/actual modulus.
			property = new PropertyReal() { Caption ="ActualModulus", Coercion = x => x > 0.0 ? x : 0.0, Editable = false, Value = 0.0, Unit = "cm" };
			this.ActualModulusProperty = property as IPropertyReal;
			this.AddFeature((property as IFeature));

			// Init feeding head volume property.
			property = new PropertyReal() { Caption = "HeadVolume", Coercion = x => x > 0.0 ? x : 0.0, Editable = false, Value = 0, Unit = "cm³" };
			this.HeadVolumeProperty = property as IPropertyReal;
			this.AddFeature((property as IFeature));
		}

		#endregion
	}
}
