/*
 * Holds nine ElementMode settings, one each for bounds, constraints, compounds, origins, vertices,
 * edges, profiles, sketches and models, as an entity that gets a new identifier per instance.
 * Every setting lives in an enumeration property typed to ElementMode, which stores the value as a
 * ulong and starts at default(ElementMode); the typed members cast in both directions. The
 * constructor hooks each property's ValueChanged to a property-changed notification carrying the
 * typed member's name. Listeners bound to Bounds, for example, therefore hear of changes made
 * through the property object as well as through the typed member.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using System;
using System.Reflection.Emit;
using System.Runtime;
namespace Ixbera.Main.Design
{
	/// <summary>
	/// Sealed, so the nine settings and their notifications cannot be extended by subclasses.
	/// </summary>
	public sealed class ElementModeConfig: PresentableEntity
	{
		/// <summary>
		/// The getter casts the stored ulong back to ElementMode without checking it, so a number
		/// with no named member comes back as that raw value. The setter only stores the value and
		/// leaves notification to the ValueChanged handlers wired in the constructor.
		/// </summary>
		public ElementMode Bounds { get => (ElementMode)BoundsProperty.Value; set => BoundsProperty.Value = (ulong)value; }
		public ElementMode Constraints { get => (ElementMode)ConstraintsProperty.Value; set => ConstraintsProperty.Value = (ulong)value; }
		public ElementMode Compounds { get => (ElementMode)CompoundsProperty.Value; set => CompoundsProperty.Value = (ulong)value; }
		public ElementMode Origins { get => (ElementMode)OriginsProperty.Value; set => OriginsProperty.Value = (ulong)value; }
		public ElementMode Vertices { get => (ElementMode)VerticesProperty.Value; set => VerticesProperty.Value = (ulong)value; }
		public ElementMode Edges { get => (ElementMode)EdgesProperty.Value; set => EdgesProperty.Value = (ulong)value; }
		public ElementMode Profiles { get => (ElementMode)ProfilesProperty.Value; set => ProfilesProperty.Value = (ulong)value; }
		public ElementMode Sketches { get => (ElementMode)SketchesProperty.Value; set => SketchesProperty.Value = (ulong)value; }
		public ElementMode Models { get => (ElementMode)ModelsProperty.Value; set => ModelsProperty.Value = (ulong)value; }
		/// <summary>
		/// Assigned once in the constructor from AddFeature's return value. Each property's Type is
		/// typeof(ElementMode), which ties the stored number to that enum.
		/// </summary>
		public IPropertyEnumeration BoundsProperty { get; }
		public IPropertyEnumeration ConstraintsProperty { get; }
		public IPropertyEnumeration CompoundsProperty { get; }
		public IPropertyEnumeration OriginsProperty { get; }
		public IPropertyEnumeration VerticesProperty { get; }
		public IPropertyEnumeration EdgesProperty { get; }
		public IPropertyEnumeration ProfilesProperty { get; }
		public IPropertyEnumeration SketchesProperty { get; }
		public IPropertyEnumeration ModelsProperty { get; }
		/// <summary>
		/// Each instance receives a fresh identifier from UniqueId.CreateFromPRNG, so two configs
		/// with equal settings are still distinct entities. All nine properties get their default
		/// value before any handler is attached, so those initial values raise no notification
		/// here.
		/// </summary>
		public ElementModeConfig() : base(UniqueId.CreateFromPRNG())
		{
			BoundsProperty = AddFeature(new PropertyEnumeration
			{
				Caption = Format.Caption(nameof(Bounds)),
				Type = typeof(ElementMode),
				Value = (ulong)default(ElementMode)
			});
			ConstraintsProperty = AddFeature(new PropertyEnumeration
			{
				Caption = Format.Caption(nameof(Constraints)),
				Type = typeof(ElementMode),
				Value = (ulong)default(ElementMode)
			});
			CompoundsProperty = AddFeature(new PropertyEnumeration
			{
				Caption = Format.Caption(nameof(Compounds)),
				Type = typeof(ElementMode),
				Value = (ulong)default(ElementMode)
			});
			OriginsProperty = AddFeature(new PropertyEnumeration
			{
				Caption = Format.Caption(nameof(Origins)),
				Type = typeof(ElementMode),
				Value = (ulong)default(ElementMode)
			});
			VerticesProperty = AddFeature(new PropertyEnumeration
			{
				Caption = Format.Caption(nameof(Vertices)),
				Type = typeof(ElementMode),
				Value = (ulong)default(ElementMode)
			});
			EdgesProperty = AddFeature(new PropertyEnumeration
			{
				Caption = Format.Caption(nameof(Edges)),
				Type = typeof(ElementMode),
				Value = (ulong)default(ElementMode)
			});
			ProfilesProperty = AddFeature(new PropertyEnumeration
			{
				Caption = Format.Caption(nameof(Profiles)),
				Type = typeof(ElementMode),
				Value = (ulong)default(ElementMode)
			});
			SketchesProperty = AddFeature(new PropertyEnumeration
			{
				Caption = Format.Caption(nameof(Sketches)),
				Type = typeof(ElementMode),
				Value = (ulong)default(ElementMode)
			});
			ModelsProperty = AddFeature(new PropertyEnumeration
			{
				Caption = Format.Caption(nameof(Models)),
				Type = typeof(ElementMode),
				Value = (ulong)default(ElementMode)
			});
			// The handlers are anonymous lambdas, so they cannot be removed one by one. They
			// ignore the sender and arguments and only report the typed member's name; a change of
			// EdgesProperty, for example, is announced as Edges.
			BoundsProperty.ValueChanged += (object s, ValueChangedArgs<ulong> e) => RaisePropertyChanged(nameof(Bounds));
			ConstraintsProperty.ValueChanged += (object s, ValueChangedArgs<ulong> e) => RaisePropertyChanged(nameof(Constraints));
			CompoundsProperty.ValueChanged += (object s, ValueChangedArgs<ulong> e) => RaisePropertyChanged(nameof(Compounds));
			OriginsProperty.ValueChanged += (object s, ValueChangedArgs<ulong> e) => RaisePropertyChanged(nameof(Origins));
			VerticesProperty.ValueChanged += (object s, ValueChangedArgs<ulong> e) => RaisePropertyChanged(nameof(Vertices));
			EdgesProperty.ValueChanged += (object s, ValueChangedArgs<ulong> e) => RaisePropertyChanged(nameof(Edges));
			ProfilesProperty.ValueChanged += (object s, ValueChangedArgs<ulong> e) => RaisePropertyChanged(nameof(Profiles));
			SketchesProperty.ValueChanged += (object s, ValueChangedArgs<ulong> e) => RaisePropertyChanged(nameof(Sketches));
			ModelsProperty.ValueChanged += (object s, ValueChangedArgs<ulong> e) => RaisePropertyChanged(nameof(Models));
		}

		private void OnBoundsChanged(object s, ValueChangedArgs<ulong> e) => RaisePropertyChanged(nameof(Bounds));
		private void OnConstraintsChanged(object s, ValueChangedArgs<ulong> e) => RaisePropertyChanged(nameof(Constraints));
		private void OnCompoundsChanged(object s, ValueChangedArgs<ulong> e) => RaisePropertyChanged(nameof(Compounds));
		private void OnOriginsChanged(object s, ValueChangedArgs<ulong> e) => RaisePropertyChanged(nameof(Origins));
		private void OnVerticesChanged(object s, ValueChangedArgs<ulong> e) => RaisePropertyChanged(nameof(Vertices));
		private void OnEdgesChanged(object s, ValueChangedArgs<ulong> e) => RaisePropertyChanged(nameof(Edges));
		private void OnProfilesChanged(object s, ValueChangedArgs<ulong> e) => RaisePropertyChanged(nameof(Profiles));
		private void OnSketchesChanged(object s, ValueChangedArgs<ulong> e) => RaisePropertyChanged(nameof(Sketches));
		private void OnModelsChanged(object s, ValueChangedArgs<ulong> e) => RaisePropertyChanged(nameof(Models));
	}
}
