/*
 * Represents the surface being sculpted and routes mouse and keyboard input to the shared
 * MenuSculpting state. It also sets how that surface looks in each view mode. A left press on this
 * entity either moves the active stencil to the hit point or starts a brush stroke. Cursor moves
 * continue the stroke, and a left release ends it. Shift or Control with the mouse wheel changes
 * tool radius or strength. Control+Z and Control+Y call undo and redo. Every view's 3D pointer
 * also follows the hovered fragment.
 */
using Ixbera.Base;
using Ixbera.Base.Input;
using Ixbera.Main.Input;
using Ixbera.Base.Math;
using Ixbera.Base.Binding;
using Ixbera.Main.Engine;
using Ixbera.Main.Binding;


namespace Ixbera.Main.Sculpting
{
	/// <summary>
	/// Input handlers compare ScreenFragment.Id with this entity's Id, so only hits on this surface
	/// start, continue or place tools.
	/// </summary>
	public class SculptingSurfaceEntity : CompositeMeshEntity
	{
		//################################################################################
		#region Properties
		//--------------------------------------------------------------------------------

		public bool Modified { get; set; }

		public ModelEntity Model { get; }

		public MenuSculpting Sculpting { get; }

		//--------------------------------------------------------------------------------
		#endregion

		//################################################################################
		#region Methods
		//--------------------------------------------------------------------------------

		protected override void OnMouseButtonPressed(MouseButtonEventArgs e)
		{
			// Press handling runs only in Sculpting views and only for the left button. A stencil
			// takes priority over a brush. When Stencil is set, the click repositions it and no
			// stroke starts, even if ToolOperation is not None.
			if (e.HoveredView.Mode == ViewMode.Sculpting && e.Button == MouseButton.Left)
			{
				if (e.ScreenFragment.Id == Id)
				{
					if (Sculpting.Stencil != null)
					{
						Sculpting.Stencil.Transform.GlobalPosition = e.ScreenFragment.Position;
					}
					else if (Sculpting.ToolOperation != SculptingBrushOperation.None)
					{
						Sculpting.BeginStroke(e.ScreenFragment.Position, e.ScreenFragment.Normal);
					}
				}
			}
		}
		
		protected override void OnMouseButtonReleased(MouseButtonEventArgs e)
		{
			// The stroke ends on any left release in a Sculpting view, even when the cursor is no
			// longer over this surface. A stroke that leaves the surface is still closed.
			if (e.HoveredView.Mode == ViewMode.Sculpting && e.Button == MouseButton.Left)
			{
				Sculpting.EndStroke();
			}
		}
		
		protected override void OnMouseCursorMoved(MouseCursorEventArgs e)
		{
			if (e.HoveredView.Mode == ViewMode.Sculpting)
			{
				// Strokes continue only while the cursor stays on this entity. Moving off the
				// surface sends no positions until it returns.
				if (e.ScreenFragment.Id == Id)
				{
					Sculpting.ContinueStroke(e.ScreenFragment.Position, e.ScreenFragment.Normal);
				}
			}
			
			// This runs for every cursor move in any view mode. It updates the pointer of each
			// view whose pointer is enabled.
			foreach (WorkspaceView view in Application.Instance.UserInterface.Views)
			{
				if (view.Pointer.Enabled == Logical.True)
				{
					if (e.ScreenFragment.Id != UniqueId.Nil)
					{
						view.Pointer.Position = e.ScreenFragment.Position;
					}
					else
					{
						// With no fragment under the cursor (Id is Nil), the pointer moves to
						// Real3.MaxValue instead of staying at its last hit position.
						view.Pointer.Position = Real3.MaxValue;
					}
				}
			}
		}
		
		protected override void OnMouseWheelMoved(MouseWheelEventArgs e)
		{
			// Shift alone (Control and Alt released) on this surface steps the tool radius, up for
			// positive scroll and down for negative. A zero ScrollDelta changes nothing. Any other
			// modifier mix falls through.
			if (e.ScreenFragment.Id == Id &&
			    e.HoveredView.Keyboard.GetState(KeyModifier.Shift) == KeyState.Pressed &&
			    e.HoveredView.Keyboard.GetState(KeyModifier.Control) == KeyState.Released &&
			    e.HoveredView.Keyboard.GetState(KeyModifier.Alt) == KeyState.Released)
			{
				if (e.ScrollDelta > 0)
				{
					Sculpting.ToolRadiusProperty.Increase();
				}
				else if (e.ScrollDelta < 0)
				{
					Sculpting.ToolRadiusProperty.Decrease();
				}
			}
			else if (e.ScreenFragment.Id == Id &&
			         e.HoveredView.Keyboard.GetState(KeyModifier.Shift) == KeyState.Released &&
			         e.HoveredView.Keyboard.GetState(KeyModifier.Control) == KeyState.Pressed &&
			         e.HoveredView.Keyboard.GetState(KeyModifier.Alt) == KeyState.Released)
			{
				// Control alone steps tool strength the same way. Holding both Shift and Control
				// matches neither branch, so the wheel has no effect.
				if (e.ScrollDelta > 0)
				{
					Sculpting.ToolStrengthProperty.Increase();
				}
				else if (e.ScrollDelta < 0)
				{
					Sculpting.ToolStrengthProperty.Decrease();
				}
			}
		}
		
		protected override void OnKeyPressed(KeyboardEventArgs e)
		{
			// Undo needs Control with Shift released. Redo on Y checks only Control, so
			// Control+Shift+Y also redoes.
			if (e.View.Mode == ViewMode.Sculpting &&
			    e.Code == KeyCode.Z &&
			    e.View.Keyboard.GetState(KeyModifier.Control) == KeyState.Pressed &&
			    e.View.Keyboard.GetState(KeyModifier.Shift) == KeyState.Released)
			{
				Sculpting.Undo();
			}
			else if (e.View.Mode == ViewMode.Sculpting &&
			         e.Code == KeyCode.Y &&
			         e.View.Keyboard.GetState(KeyModifier.Control) == KeyState.Pressed)
			{
				Sculpting.Redo();
			}
		}
		
		private void CreateSurfaceConfig()
		{
			GetSurfaceConfig(ViewMode.Model).Visible = Logical.False;
			GetSurfaceConfig(ViewMode.Design).Visible = Logical.False;

			// In Sculpting mode the surface is opaque with a graticule and pointer. It uses
			// Blinn-Phong lighting with back-face culling.
			SurfaceConfig surfaceConfig = GetSurfaceConfig(ViewMode.Sculpting);
			surfaceConfig.Tint = new Color(0.75, 0.375, 0.375, 1.00);
			surfaceConfig.Graticule = Logical.True;
			surfaceConfig.Pointer = Logical.True;
			surfaceConfig.Clipped = Logical.True;
			surfaceConfig.Bounding = BoundingMode.None;
			surfaceConfig.Visible = Logical.True;
			surfaceConfig.Mapping = MappingMode.None;
			surfaceConfig.Rescaling = Logical.False;
			surfaceConfig.Filling = FillingMode.Faces;
			surfaceConfig.Culling = CullingMode.BackFaces;
			surfaceConfig.Blending = BlendingMode.Opaque;
			surfaceConfig.Lighting = LightingMode.BlinnPhong;
			surfaceConfig.RenderLayer = 0;

			GetSurfaceConfig(ViewMode.Projection).Visible = Logical.False;
			GetSurfaceConfig(ViewMode.Isosurface).Visible = Logical.False;
			GetSurfaceConfig(ViewMode.Custom).Visible = Logical.False;

			// In CompositeIsosurface mode the tint alpha is 0.40 with translucent blending, and
			// culling is off. Both sides of the surface are drawn see-through.
			SurfaceConfig isoConfig = GetSurfaceConfig(ViewMode.CompositeIsosurface);
			isoConfig.Tint = new Color(0.90, 0.90, 0.90, 0.40);
			isoConfig.Graticule = Logical.False;
			isoConfig.Pointer = Logical.True;
			isoConfig.Clipped = Logical.True;
			isoConfig.Bounding = BoundingMode.None;
			isoConfig.Visible = Logical.True;
			isoConfig.Mapping = MappingMode.None;
			isoConfig.Rescaling = Logical.False;
			isoConfig.Filling = FillingMode.Faces;
			isoConfig.Culling = CullingMode.None;
			isoConfig.Blending = BlendingMode.Translucent;
			isoConfig.Lighting = LightingMode.BlinnPhong;
			isoConfig.RenderLayer = 0;

			// In CompositeProjection mode the surface is opaque and volume-mapped with a clear
			// tint, unlike the unmapped Sculpting view.
			SurfaceConfig projConfig = GetSurfaceConfig(ViewMode.CompositeProjection);
			projConfig.Tint = Color.Clear;
			projConfig.Graticule = Logical.False;
			projConfig.Pointer = Logical.True;
			projConfig.Clipped = Logical.True;
			projConfig.Bounding = BoundingMode.None;
			projConfig.Visible = Logical.True;
			projConfig.Mapping = MappingMode.Volume;
			projConfig.Rescaling = Logical.False;
			projConfig.Filling = FillingMode.Faces;
			projConfig.Culling = CullingMode.BackFaces;
			projConfig.Blending = BlendingMode.Opaque;
			projConfig.Lighting = LightingMode.BlinnPhong;
			projConfig.RenderLayer = 0;
		}

		/// <summary>
		/// The wireframe is hidden in every mode. Only the filled surface shows.
		/// </summary>
		private void CreateWireframeConfig()
		{
			GetWireframeConfig(ViewMode.Model).Visible = Logical.False;
			GetWireframeConfig(ViewMode.Design).Visible = Logical.False;
			GetWireframeConfig(ViewMode.Sculpting).Visible = Logical.False;
			GetWireframeConfig(ViewMode.Projection).Visible = Logical.False;
			GetWireframeConfig(ViewMode.Isosurface).Visible = Logical.False;
			GetWireframeConfig(ViewMode.Custom).Visible = Logical.False;
			GetWireframeConfig(ViewMode.CompositeIsosurface).Visible = Logical.False;
			GetWireframeConfig(ViewMode.CompositeProjection).Visible = Logical.False;
		}

		public SculptingSurfaceEntity(MenuSculpting sculpting, ModelEntity model,
		                              AlignedBox worldBounds, Natural3 gridResolution) : base(worldBounds, gridResolution)
		{
			Sculpting = sculpting;
			Model = model;
			// Modified starts true, so a newly built surface counts as changed before any stroke.
			Modified = true;
			
			CreateSurfaceConfig();
		    CreateWireframeConfig();
		}

		//--------------------------------------------------------------------------------
		#endregion
	}
}
