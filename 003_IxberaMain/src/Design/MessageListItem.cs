/*
 * Presents one message as a read-only list entry whose data, source entity, text, view direction
 * and view bounds are captured once at construction as non-editable, non-mutable properties. A
 * single command, whose glyph and icon follow the message category, opens the source entity's
 * dialog and then steers the primary view's camera using the stored direction and bounds.
 */
using System;

using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;

using Ixbera.Main.Binding;

namespace Ixbera.Main.Design
{
	public class MessageListItem : PresentableEntity
	{
		/// <summary>
		/// Shared static icons, so every item of the same category reuses one icon instance instead
		/// of creating its own.
		/// </summary>
		public static InteractiveIcon IconReport { get; } = new RenderIcon("MessageReport");
		public static InteractiveIcon IconWarning { get; } = new RenderIcon("MessageWarning");
		public static InteractiveIcon IconFailure { get; } = new RenderIcon("MessageFailure");

		/// <summary>
		/// Returns null when the stored entity does not implement IMessage, because of the "as"
		/// cast.
		/// </summary>
		public IMessage Data => DataProperty.Value as IMessage;
		public IEntity Source => SourceProperty.Value;
		public string Text => TextProperty.Value;
		public Real3 ViewDirection => ViewDirectionProperty.Value;
		public AlignedBox ViewBounds => ViewBoundsProperty.Value;

		public IPropertyEntity DataProperty { get; }
		public IPropertyEntity SourceProperty { get; }
		public IPropertyString TextProperty { get; }
		public IPropertyReal3 ViewDirectionProperty { get; }
		public IPropertyAlignedBox ViewBoundsProperty { get; }

		public ICommand ShowSourceCommand { get; }

		public void CreateGizmo(ProjectWorkspace workspace)
		{
		}

		/// <summary>
		/// Both steps use the source, direction and bounds fixed in the constructor, so later
		/// changes to the message are not reflected here.
		/// </summary>
		public void ShowSource()
		{
			Application.Instance.UserInterface.ShowEntityDialog(Source);
			Application.Instance.UserInterface.PrimaryView.Camera.BeginAdjust(ViewDirection, ViewBounds);
		}

		/// <summary>
		/// Each item gets a fresh PRNG-based id, so two items built from the same message are still
		/// distinct entities. A null data argument throws NullReferenceException at the category
		/// check below.
		/// </summary>
		public MessageListItem(IMessage data, IEntity source, string text, Real3 viewDirection, AlignedBox viewBounds) : base(UniqueId.CreateFromPRNG())
		{
			AddFeature(DataProperty = new PropertyEntity
			{
				Value = (IEntity)data,
				Caption = Format.Caption("Data"),
				Editable = false,
				Mutable = false
			}, -1);

			AddFeature(SourceProperty = new PropertyEntity
			{
				Value = source,
				Caption = Format.Caption("Source"),
				Editable = false,
				Mutable = false
			}, -1);

			AddFeature(TextProperty = new PropertyString
			{
				Value = text,
				Caption = Format.Caption("Text"),
				Editable = false,
				Mutable = false
			}, -1);

			AddFeature(ViewDirectionProperty = new PropertyReal3
			{
				Value = viewDirection,
				Caption = Format.Caption("ViewDirection"),
				Editable = false,
				Mutable = false
			}, -1);

			AddFeature(ViewBoundsProperty = new PropertyAlignedBox
			{
				Value = viewBounds,
				Caption = Format.Caption("ViewBounds"),
				Editable = false,
				Mutable = false
			}, -1);
			
			// Report is the default: any category other than Warning or Failure keeps DialogReport
			// and IconReport. For example, a Warning message ends with DialogWarning and
			// IconWarning.
			GlyphType glpyh = GlyphType.DialogReport;
			InteractiveIcon icon = IconReport;

			if(data.Category == MessageCategory.Warning)
			{
				glpyh = GlyphType.DialogWarning;
				icon = IconWarning;
			}
			else if(data.Category == MessageCategory.Failure)
			{
				glpyh = GlyphType.DialogFailure;
				icon = IconFailure;
			}

			// The command runs ShowSource through CommandAction, so invoking it from the list has
			// the same effect as calling ShowSource directly.
			AddFeature(ShowSourceCommand = new Command
			{
				Caption = Format.Caption("ShowSource"),
				Glyph = glpyh,
				Icon = icon,
				Action = new CommandAction(ShowSource)
			}, -1);
		}
	}
}
