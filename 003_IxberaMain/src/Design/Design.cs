namespace Ixbera.Main.Design
{
	/// <summary>
	/// Denotes the shape of the end.
	/// </summary>
	public enum EndShape : ulong
	{
		/// <summary>
		/// Blind is 0, so it is the default shape of an IEndBuilder whose Shape has not been set.
		/// </summary>
		Blind = 0,
		/// <summary>
		/// Value 1. The values are explicit so stored shapes keep their meaning if members are
		/// reordered.
		/// </summary>
		Ingate = 1
	}

	/// <summary>
	/// Denotes the presentation mode of a gizmo.
	/// </summary>
	public enum GizmoPresentationMode : ulong
	{
		/// <summary>
		/// The gizmo isn't presented at all.
		/// </summary>
		None = 0,
		/// <summary>
		/// The gizmo gets visualized in the background.
		/// </summary>
		Background = 1,
		/// <summary>
		/// The gizmo gets visualized in the foreground.
		/// </summary>
		Foreground = 2
	}

	/// <summary>
	/// Denotes the shape of the funnel.
	/// </summary>
	public enum FunnelShape : ulong
	{
		/// <summary>
		/// ProtrudeJoint is 0 and is the default of IFunnelBuilder.Shape. The four values pair
		/// Protrude or Flush with Joint or Slope.
		/// </summary>
		ProtrudeJoint = 0,
		/// <summary>
		/// Value 1. It differs from ProtrudeJoint only in the Joint/Slope part of the name.
		/// </summary>
		ProtrudeSlope = 1,
		/// <summary>
		/// Value 2. Keep the numbering stable, because builders and bindings may hold the raw
		/// number.
		/// </summary>
		FlushJoint = 2,
		/// <summary>
		/// Value 3, the last of the four combinations.
		/// </summary>
		FlushSlope = 3
	}

	/// <summary>
	/// Denotes the shape of the filter.
	/// </summary>
	public enum FilterShape : ulong
	{
		/// <summary>
		/// Rectangular is 0 and is the default of IFilterBuilder.Shape, which also carries Width,
		/// Height and Depth.
		/// </summary>
		Rectangular = 0,
		/// <summary>
		/// Value 1. New shapes must take a value that is not yet used.
		/// </summary>
		Circular = 1,
		/// <summary>
		/// Value 2.
		/// </summary>
		Diamond = 2
	}

	/// <summary>
	/// Denotes the shape of the feeder cone.
	/// </summary>
	public enum FeederConeShape : ulong
	{
		/// <summary>
		/// Top is 0 and is the default of IFeederConeBuilder.Shape.
		/// </summary>
		Top = 0,
		/// <summary>
		/// Value 1. The values are explicit so reordering members does not change stored shapes.
		/// </summary>
		Side = 1
	}

	/// <summary>
	/// Denotes the shape of the feeder vertical.
	/// </summary>
	public enum FeederVerticalShape : ulong
	{
		/// <summary>
		/// Compact is 0, so it is the default of this type. Circular below also has a member of the
		/// same name in FilterShape, but the two enums are separate types and their values are not
		/// related.
		/// </summary>
		Compact = 0,
		/// <summary>
		/// Value 1.
		/// </summary>
		Circular = 1
	}

	/// <summary>
	/// Interface for building an Downsprue shape.
	/// </summary>
	/// <since>
	/// 1.1.0
	/// </since>
	public interface IDownsprueBuilder : Ixbera.Main.Design.IPatternBuilder, Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject, ISharedObject, System.IDisposable
	{
		/// <summary>
		/// Gets or sets the profile 0.
		/// </summary>
		IProfileData Profile0 { get; set; }

		/// <summary>
		/// Gets or sets the profile 1.
		/// </summary>
		IProfileData Profile1 { get; set; }

		/// <summary>
		/// Gets or sets the volume flow.
		/// </summary>
		double VolumeFlow { get; set; }

		/// <summary>
		/// Gets or sets the offset.
		/// </summary>
		Ixbera.Base.Math.Real2 Offset { get; set; }

		/// <summary>
		/// Gets or sets the direction of gravity.
		/// </summary>
		Ixbera.Base.Math.Real3 GravityDirection { get; set; }
	}

	/// <summary>
	/// Interface for building an End shape.
	/// </summary>
	/// <since>
	/// 1.1.0
	/// </since>
	public interface IEndBuilder : Ixbera.Main.Design.IPatternBuilder, Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject, ISharedObject, System.IDisposable
	{
		/// <summary>
		/// Gets or sets the profile.
		/// </summary>
		IProfileData Profile { get; set; }

		/// <summary>
		/// Gets or sets the shape.
		/// </summary>
		Ixbera.Main.Design.EndShape Shape { get; set; }

		/// <summary>
		/// The position of the end.
		/// </summary>
		Ixbera.Base.Math.Real3 Position { get; set; }
	}

	/// <summary>
	/// Interface for building a Feeder shape.
	/// </summary>
	/// <since>
	/// 1.1.0
	/// </since>
	public interface IFeederBuilder : Ixbera.Main.Design.IPatternBuilder, Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject, ISharedObject, System.IDisposable
	{
		/// <summary>
		/// Gets or sets the nominal module of the part in [mm].
		/// </summary>
		double PartModulus { get; set; }

		/// <summary>
		/// Gets or sets the position of the feeder.
		/// </summary>
		Ixbera.Base.Math.Real3 Position { get; set; }

		/// <summary>
		/// The normal vector of the feeder.
		/// </summary>
		Ixbera.Base.Math.Real3 Normal { get; set; }

		/// <summary>
		/// The tangent vector of the feeder.
		/// </summary>
		Ixbera.Base.Math.Real3 Tangent { get; set; }

		/// <summary>
		/// The feeding domain vector of the feeder.
		/// </summary>
		Ixbera.Base.Math.Real3 LocationOfFeedingDomain { get; set; }

		/// <summary>
		/// Gets or sets the head modulus factor.
		/// </summary>
		double HeadModulusFactor { get; set; }

		/// <summary>
		/// Gets or sets the neck modulus factor.
		/// </summary>
		double NeckModulusFactor { get; set; }

		/// <summary>
		/// Gets or sets the fillet increment.
		/// </summary>
		double FilletIncrement { get; set; }

		/// <summary>
		/// The neck profile of the shape.
		/// </summary>
		IProfileData ProfileNeck { get; set; }

		/// <summary>
		/// The profile 0 of the shape.
		/// </summary>
		IProfileData Profile0 { get; set; }

		/// <summary>
		/// The profile 1 of the shape.
		/// </summary>
		IProfileData Profile1 { get; set; }

		/// <summary>
		/// The profile 2 of the shape.
		/// </summary>
		IProfileData Profile2 { get; set; }

		/// <summary>
		/// The profile 3 of the shape.
		/// </summary>
		IProfileData Profile3 { get; set; }

		/// <summary>
		/// Gets or sets the size of the profiles.
		/// </summary>
		long ProfilesSize { get; set; }

		/// <summary>
		/// Gets or sets the parting ratio of the head.
		/// </summary>
		double PartingRatio { get; set; }

		/// <summary>
		/// Gets or sets the factor of the height ratio.
		/// </summary>
		double HeightRatio { get; set; }

		/// <summary>
		/// Gets or sets the vertical neck ratio.
		/// </summary>
		double VerticalNeckRatio { get; set; }

		/// <summary>
		/// Gets or sets the actual modulus of the shape.
		/// </summary>
		double ActualModulus { get; set; }

		/// <summary>
		/// Gets or sets the actual head volume of the shape.
		/// </summary>
		double HeadVolume { get; set; }
	}

	/// <summary>
	/// Interface for building a conical shape of a Feeder shape.
	/// </summary>
	/// <since>
	/// 1.1.0
	/// </since>
	public interface IFeederConeBuilder : Ixbera.Main.Design.IFeederBuilder, Ixbera.Main.Design.IPatternBuilder, Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject, ISharedObject, System.IDisposable
	{
		/// <summary>
		/// Gets or sets the shape of the cone.
		/// </summary>
		FeederConeShape Shape { get; set; }

		/// <summary>
		/// Gets the diameter of the cone.
		/// </summary>
		double Diameter { get; }

		/// <summary>
		/// Gets the center height.
		/// </summary>
		double CenterHeight { get; }

		/// <summary>
		/// Gets the fillet radius for both profiles.
		/// </summary>
		/// <value>The fillet radius.</value>
		Ixbera.Base.Math.Real2 FilletRadius { get; }

		/// <summary>
		/// Gets the height at which the profiles will begin intersecting.
		/// </summary>
		double HeightAtInflectionPoint { get; }

		/// <summary>
		/// Width paired with HeightAtInflectionPoint. It is read-only like the other values the
		/// cone builder derives.
		/// </summary>
		double WidthAtInflectionPoint { get; }

		/// <summary>
		/// Gets the inner width
		/// </summary>
		/// <value>Inner width.</value>
		double InnerWidth { get; }

		/// <summary>
		/// Gets the width of profile 0 above the inner width.
		/// </summary>
		Ixbera.Base.Math.Real2 WidthAbove { get; }

		/// <summary>
		/// Gets the width of profile 1 below the inner width.
		/// </summary>
		Ixbera.Base.Math.Real2 WidthBelow { get; }

		/// <summary>
		/// Gets the height of the profiles above the inflection point.
		/// </summary>
		Ixbera.Base.Math.Real2 Height { get; }

		/// <summary>
		/// Gets the height of the profiles below the inflection point.
		/// </summary>
		Ixbera.Base.Math.Real2 HeightBelow { get; }

		/// <summary>
		/// Gets the horizontal distance from the direct connection to the fillet connection on each profile.
		/// </summary>
		Ixbera.Base.Math.Real2 FilletDistance { get; }

		/// <summary>
		/// Gets the shared fillet radius. Unspecified profiles will have the same value.
		/// </summary>
		/// <value>The shared fillet radius.</value>
		double SharedFilletRadius { get; }
	}

	/// <summary>
	/// Interface for building a vertical shape of a Feeder shape.
	/// </summary>
	/// <since>
	/// 1.1.0
	/// </since>
	public interface IFeederVerticalBuilder : Ixbera.Main.Design.IFeederBuilder, Ixbera.Main.Design.IPatternBuilder, Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject, ISharedObject, System.IDisposable
	{
		/// <summary>
		/// Gets or sets the head profile.
		/// </summary>
		IProfileData ProfileHead { get; set; }

		/// <summary>
		/// The length of the feeder vertical shape.
		/// </summary>
		double Length { get; }

		/// <summary>
		/// The length of the offset.
		/// </summary>
		double OffsetLength { get; }

		/// <summary>
		/// The draft dimensions of the feeder vertical shape.
		/// </summary>
		Ixbera.Base.Math.Real2 DraftLength { get; }

		/// <summary>
		/// Gets the shared fillet radius. Unspecified profiles will have the same value.
		/// </summary>
		double SharedFilletRadius { get; }

		/// <summary>
		/// Gets the shared fillet radius of the neck. Unspecified profiles will have the same value.
		/// </summary>
		double SharedFilletRadiusNeck { get; }
	}

	/// <summary>
	/// Interface for building a Filter shape.
	/// </summary>
	/// <since>
	/// 1.1.0
	/// </since>
	public interface IFilterBuilder : Ixbera.Main.Design.IPatternBuilder, Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject, ISharedObject, System.IDisposable
	{
		/// <summary>
		/// Gets or sets the profile 0.
		/// </summary>
		IProfileData Profile0 { get; set; }

		/// <summary>
		/// Gets or sets the profile 1.
		/// </summary>
		IProfileData Profile1 { get; set; }

		/// <summary>
		/// Gets or sets the width.
		/// </summary>
		double Width { get; set; }

		/// <summary>
		/// Gets or sets the height.
		/// </summary>
		double Height { get; set; }

		/// <summary>
		/// Gets or sets the depth.
		/// </summary>
		double Depth { get; set; }

		/// <summary>
		/// Gets or sets the size of the sealing edge.
		/// </summary>
		double SealingEdge { get; set; }

		/// <summary>
		/// The position of the filter.
		/// </summary>
		Ixbera.Base.Math.Real3 Position { get; set; }

		/// <summary>
		/// Gets or sets the shape.
		/// </summary>
		FilterShape Shape { get; set; }
	}

	/// <summary>
	/// Interface for building a Funnel shape.
	/// </summary>
	/// <since>
	/// 1.1.0
	/// </since>
	public interface IFunnelBuilder : Ixbera.Main.Design.IPatternBuilder, Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject, ISharedObject, System.IDisposable
	{
		/// <summary>
		/// Gets or sets the profile 0.
		/// </summary>
		IProfileData Profile0 { get; set; }

		/// <summary>
		/// Gets or sets the direction of gravity.
		/// </summary>
		Ixbera.Base.Math.Real3 GravityDirection { get; set; }

		/// <summary>
		/// The shape of the funnel.
		/// </summary>
		FunnelShape Shape { get; set; }

		/// <summary>
		/// The position of the funnel.
		/// </summary>
		Ixbera.Base.Math.Real3 Position { get; set; }

		/// <summary>
		/// Gets or sets the fillet increment.
		/// </summary>
		double FilletIncrement { get; set; }

		/// <summary>
		/// Gets a property corresponding to FilletIncrement.
		/// </summary>
		Ixbera.Base.Binding.IPropertyReal FilletIncrementProperty { get; }
	}

	/// <summary>
	/// Interface for building a Joint shape.
	/// </summary>
	/// <since>
	/// 1.1.0
	/// </since>
	public interface IJointBuilder : Ixbera.Main.Design.IPatternBuilder, Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject, ISharedObject, System.IDisposable
	{
		/// <summary>
		/// Gets or sets the profile 0.
		/// </summary>
		IProfileData Profile0 { get; set; }

		/// <summary>
		/// Gets or sets the profile 1.
		/// </summary>
		IProfileData Profile1 { get; set; }

		/// <summary>
		/// Gets or sets the profile 2.
		/// </summary>
		IProfileData Profile2 { get; set; }

		/// <summary>
		/// Gets or sets the profile 3.
		/// </summary>
		IProfileData Profile3 { get; set; }

		/// <summary>
		/// Gets or sets the size of the profiles.
		/// </summary>
		long ProfilesSize { get; set; }

		/// <summary>
		/// Gets or sets the shape.
		/// </summary>
		JointShape Shape { get; set; }

		/// <summary>
		/// The position of the joint.
		/// </summary>
		Ixbera.Base.Math.Real3 Position { get; set; }

		/// <summary>
		/// Gets or sets the fillet increment.
		/// </summary>
		double FilletIncrement { get; set; }

		/// <summary>
		/// Gets a property corresponding to FilletIncrement.
		/// </summary>
		Ixbera.Base.Binding.IPropertyReal FilletIncrementProperty { get; }
	}

	/// <summary>
	/// Interface of a message instance used by PatternBuilder while building a pattern.
	/// </summary>
	/// <since>
	/// 1.1.0
	/// </since>
	public interface IMessage : Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject
	{
		/// <summary>
		/// Gets the unique ID of the instance which is the source to this message.
		/// </summary>
		Ixbera.Base.UniqueId Source { get; }

		/// <summary>
		/// Gets the category of the message.
		/// </summary>
		Ixbera.Main.Design.MessageCategory Category { get; }

		/// <summary>
		/// Gets the text of the message.
		/// </summary>
		string Text { get; }
	}

	/// <summary>
	/// Interface of a PatternBuilder instance.
	/// </summary>
	/// <since>
	/// 1.1.0
	/// </since>
	public interface IPatternBuilder : Ixbera.Base.Binding.IEntity, Ixbera.Base.Binding.IViewModel, System.ComponentModel.INotifyPropertyChanged, Ixbera.Base.INamedObject, Ixbera.Base.IUniqueObject, ISharedObject, System.IDisposable
	{
		/// <summary>
		/// Gets or sets the model.
		/// </summary>
		Ixbera.Main.Cascade.IModelData Model { get; set; }

		/// <summary>
		/// Gets or sets the sketch.
		/// </summary>
		Ixbera.Main.Cascade.IModelData Sketch { get; set; }

		/// <summary>
		/// Gets the message.
		/// </summary>
		Ixbera.Main.Design.IMessage Message { get; }

		/// <summary>
		/// Gets a property corresponding to Message.
		/// </summary>
		Ixbera.Base.Binding.IPropertyEntity MessageProperty { get; }

		/// <summary>
		/// Calls the data update on each profile.
		/// </summary>
		void UpdateProperties();

		/// <summary>
		/// Calls the model data update.
		/// </summary>
		void UpdateModel();

		/// <summary>
		/// Calls the sketch data update.
		/// </summary>
		void UpdateSketch();
	}
}
