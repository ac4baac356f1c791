/*
 * Draws one point of a measuring tool as a wireframe circle with an overlay label, and picks the
 * label text from the owning tool's mode. The constructor first creates the position, angle, tint,
 * label and last-node properties and registers each with AddFeature. Only then does it subscribe
 * to change events on its own properties and on the tool's mode and surface-area properties, so no
 * handler can run against a property that is not yet set. Every one of those events funnels into
 * UpdateLabels or into the render-config methods. The node reads the tool's mode and totals but
 * never writes to the tool.
 */
using System;
using Ixbera.Base;
using Text = Ixbera.Base.Text;
using Ixbera.Base.Binding;
using Ixbera.Main.Data;
using Ixbera.Main.Engine;
using Real3 = Ixbera.Base.Math.Real3;
using Real4 = Ixbera.Base.Math.Real4;

namespace Ixbera.Main
{
	public sealed class MeasuringNode : GizmoEntity
	{
		/// <summary>
		/// Owning tool, read by UpdateLabels for Mode, TotalLength, SurfaceArea and their units; it
		/// must be set before any label update.
		/// </summary>
		public MeasuringTool Tool { get; }

		public Real3 Position
		{
			get => PositionProperty.Value;
			set => PositionProperty.Value = value;
		}

		public double Angle
		{
			get => AngleProperty.Value;
			set => AngleProperty.Value = value;
		}

		public Color Tint
		{
			get => TintProperty.Value;
			set => TintProperty.Value = value;
		}

		/// <summary>
		/// The `as` cast yields null instead of throwing if the property holds another entity type;
		/// the constructor stores an OverlayText, which UpdateLabels relies on when it dereferences
		/// Label.
		/// </summary>
		public OverlayText Label => LabelProperty.Value as OverlayText;

		/// <summary>
		/// Selects which node of a chain shows the tool's total in Length and Surface modes;
		/// changing it re-runs UpdateLabels.
		/// </summary>
		public bool IsLast
		{
			get => IsLastProperty.Boolean;
			set => IsLastProperty.Boolean = value;
		}

		public PropertyReal3 PositionProperty { get; }
		public PropertyReal AngleProperty { get; }
		public PropertyColor TintProperty { get; }
		public PropertyEntity LabelProperty { get; }
		public PropertyLogical IsLastProperty { get; }

		/// <summary>
		/// Hides the surface pass for every ViewMode, so only the wireframe circle shows the node.
		/// </summary>
		private void UpdateSurfaceConfig()
		{
			foreach (var key in Enum.GetValues(typeof(ViewMode)))
			{
				var config = GetSurfaceConfig((ViewMode)key);
				config.Visible = Logical.False;
				config.Billboard = Logical.True;
				config.Rescaling = Logical.True;
			}
		}

		/// <summary>
		/// Copies the current Tint into the wireframe for every ViewMode; it uses render layer 100,
		/// while MeasuringPlane and MeasuringSurface use layer 0.
		/// </summary>
		private void UpdateWireframeConfig()
		{
			foreach (var key in Enum.GetValues(typeof(ViewMode)))
			{
				var config = GetWireframeConfig((ViewMode)key);
				config.Tint = Tint;
				config.Thickness = 2;
				config.Clipped = Logical.False;
				config.Bounding = BoundingMode.None;
				config.Visible = Logical.True;
				config.Billboard = Logical.True;
				config.Blending = BlendingMode.Opaque;
				config.RenderLayer = 100;
			}
		}

		private void UpdateMesh()
		{
			// Without a mesh there is nothing to fill, so the method returns quietly.
			if (Mesh == null)
			{
				return;
			}
			MeshBuilder.CreateCircle(Mesh, Real3.Zero, 0.1, 16);
		}

		private void UpdateLabels()
		{
			// Moves the label to the node on every refresh, so it follows position changes that
			// arrive through another handler's update.
			Label.Transform.GlobalPosition = Position;

			Label.Foreground = Ixbera.Base.Color.White;
			Label.Margin = Real4.One * 5d;

			if (Tool.Mode == MeasuringTool.ModeType.Angle)
			{
				// Input is the property's own text form, so the shown precision follows Precision
				// = 1; an angle of exactly 0 keeps the label hidden.
				Label.Text = AngleProperty.Input + "°";
				Label.Visible = Angle > 0;
			}
			else if (Tool.Mode == MeasuringTool.ModeType.Position)
			{
				Label.Text = Position.ToString();
				Label.Visible = true;
			}
			else if (Tool.Mode == MeasuringTool.ModeType.Length)
			{
				// In Length mode only the last node carries the total, so the sum appears once at
				// the end of the chain.
				if (IsLast)
				{
					// The "0.00" format rounds to two decimals, so a TotalLength of 12.345 with
					// unit m reads "Total Length: 12.35 m".
					Label.Text = "Total Length: " + string.Format("{0:0.00}", Tool.TotalLength) + " " + Tool.TotalLengthProperty.Unit;
					Label.Visible = true;
				}
				else
				{
					Label.Text = string.Empty;
					Label.Visible = false;
				}
			}
			else if (Tool.Mode == MeasuringTool.ModeType.Surface)
			{
				// As in Length mode, only the last node shows the area.
				if (IsLast)
				{
					Label.Text = "Surface Area: " + string.Format("{0:0.00}", Tool.SurfaceArea) + " " + Tool.SurfaceAreaProperty.Unit;
					Label.Visible = true;
				}
				else
				{
					Label.Text = string.Empty;
					Label.Visible = false;
				}
			}
			else
			{
				// Any mode not handled above clears and hides the label.
				Label.Text = string.Empty;
				Label.Visible = false;
			}
		}

		/// <summary>
		/// Both configs are re-applied; only the wireframe config reads Tint.
		/// </summary>
		private void HandleTintValueChanged(object sender, ValueChangedArgs<Ixbera.Base.Color> e)
		{
			UpdateSurfaceConfig();
			UpdateWireframeConfig();
		}


		private void HandleAngleValueChanged(object sender, ValueChangedArgs<double> e)
		{
			UpdateLabels();
		}
		/// <summary>
		/// A mode change on the shared tool makes every subscribed node rebuild its label.
		/// </summary>
		private void HandleLabelModeChanged(object sender, ValueChangedArgs<ulong> e)
		{
			UpdateLabels();
		}

		private void HandleIsLastValueChanged(object sender, ValueChangedArgs<Logical> e)
		{
			UpdateLabels();
		}

		private void HandleSurfaceAreaValueChanged(object sender, ValueChangedArgs<double> e)
		{
			UpdateLabels();
		}

		public MeasuringNode(MeasuringTool tool)
		{
			if (tool == null)
			{
				throw new ArgumentNullException(nameof(tool));
			}

			// Assigned first because the subscriptions and the final UpdateLabels both read Tool.
			Tool = tool;

			var label = new OverlayText
			{
				Parent = this
			};

			// Takes the transform's global position property as its source, so Position works with
			// the node's global placement and not a separate copy.
			var positionProperty = new PropertyReal3
			{
				Source = Transform.GlobalPositionProperty,
				Caption = Text.Format.Caption("Position")
			};
			PositionProperty = positionProperty;
			AddFeature(positionProperty);

			// Read-only in the UI; the angle value is supplied from outside the node.
			var angleProperty = new PropertyReal
			{
				Precision = 1,
				Unit = "deg",
				Editable = false,
				Caption = Text.Format.Caption("Angle")
			};
			AngleProperty = angleProperty;
			AddFeature(angleProperty);

			var tintProperty = new PropertyColor
			{
				Value = new Color(1, 0.5, 0, 1),
				Caption = Text.Format.Caption("Tint")
			};
			TintProperty = tintProperty;
			AddFeature(tintProperty);

			var labelProperty = new PropertyEntity
			{
				Value = label,
				Type = typeof(OverlayText),
				Caption = Text.Format.Caption("Label")
			};
			LabelProperty = labelProperty;
			AddFeature(labelProperty);

			var isLastProperty = new PropertyLogical
			{
				Editable = false,
				Boolean = false,
				Caption = Text.Format.Caption("IsLast")
			};
			IsLastProperty = isLastProperty;
			AddFeature(isLastProperty);
			
			// The handlers are attached after all properties exist. The two tool subscriptions let
			// tool-wide mode and area changes reach this node's label.
			TintProperty.ValueChanged += HandleTintValueChanged;
			AngleProperty.ValueChanged += HandleAngleValueChanged;
			Tool.ModeProperty.ValueChanged += HandleLabelModeChanged;
			Tool.SurfaceAreaProperty.ValueChanged += HandleSurfaceAreaValueChanged;
			IsLastProperty.ValueChanged += HandleIsLastValueChanged;

			// The initial pass applies configs, mesh and label once, since no change event has
			// fired yet.
			UpdateSurfaceConfig();
			UpdateWireframeConfig();
			UpdateMesh();
			UpdateLabels();
		}
	}
}
