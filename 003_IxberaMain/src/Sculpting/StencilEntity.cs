/*
 * Supplies the shared base for sculpting stencils: three commands, and the render settings for the
 * sculpting view. The commands move the stencil to the workspace locator or ask the sculpting menu
 * to merge or subtract the stencil. Because this constructor runs before each derived one, the
 * commands are registered as features before any shape property. The render configs also exist
 * before a subclass first builds its mesh.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using Ixbera.Main.Data;
using Ixbera.Main.Engine;

namespace Ixbera.Main.Sculpting
{
	public abstract class StencilEntity : ToolEntity
	{
		public IFaceTree MeshFaces { get; set; }

		/// <summary>
		/// Built anew on each read as white at alpha 0.5, and used by both configs so the stencil
		/// shows as translucent.
		/// </summary>
		private Color Tint
		{
			get { return new Color(1, 1, 1, 0.5); }
		}

		public ICommand MoveToLocatorCommand { get; }

		public ICommand MergeCommand { get; }

		public ICommand SubtractCommand { get; }

		public void MoveToLocator()
		{
			Transform.GlobalPosition = Workspace.Locator.Position;
		}

		/// <summary>
		/// Merge and Subtract pass nothing about this stencil; the menu's MergeStencil and
		/// SubtractStencil decide what to act on.
		/// </summary>
		public void Merge()
		{
			Sculpting.MergeStencil();
		}

		public void Subtract()
		{
			Sculpting.SubtractStencil();
		}

		private void CreateSurfaceConfig()
		{
			var config = GetSurfaceConfig(ViewMode.Sculpting);
			config.Tint = Tint;
			config.Graticule = Logical.False;
			config.Pointer = Logical.False;
			config.Clipped = Logical.False;
			config.Bounding = BoundingMode.None;
			config.Visible = Logical.True;
			config.Mapping = MappingMode.None;
			config.Rescaling = Logical.False;
			config.Billboard = Logical.False;
			config.Filling = FillingMode.Faces;
			// With culling off, back faces such as the inside of an open sector are drawn too.
			config.Culling = CullingMode.None;
			config.Blending = BlendingMode.Translucent;
			config.Lighting = LightingMode.MatCap;
			config.RenderLayer = 0;
		}

		private void CreateWireframeConfig()
		{
			var config = GetWireframeConfig(ViewMode.Sculpting);
			config.Tint = Tint;
			config.Thickness = 1;
			config.Clipped = Logical.False;
			config.Bounding = BoundingMode.None;
			// The wireframe config is set up but starts hidden.
			config.Visible = Logical.False;
			config.Billboard = Logical.False;
			config.Blending = BlendingMode.Translucent;
			config.RenderLayer = 0;
		}

		public StencilEntity(MenuSculpting sculpting) : base(sculpting)
		{
			var moveToLocatorCommand = new Command
			{
				Caption = Format.Caption("MoveToLocator"),
				Glyph = GlyphType.WorkspaceLocator,
				Action = MoveToLocator
			};
			MoveToLocatorCommand = moveToLocatorCommand;
			AddFeature(moveToLocatorCommand, -1);

			var mergeCommand = new Command
			{
				Caption = Format.Caption("Merge"),
				Glyph = GlyphType.SculptingOperationMerge,
				Action = Merge
			};
			MergeCommand = mergeCommand;
			AddFeature(mergeCommand, -1);

			var subtractCommand = new Command
			{
				Caption = Format.Caption("Subtract"),
				Glyph = GlyphType.SculptingOperationSubtract,
				Action = Subtract
			};
			SubtractCommand = subtractCommand;
			AddFeature(subtractCommand, -1);

			CreateSurfaceConfig();
			CreateWireframeConfig();
		}
	}
}
