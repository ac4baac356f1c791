/*
 * Builds the Sculpting command menu and switches MenuSculpting between brush tools and shape
 * stencils. Each brush selector sets ToolOperation and clears Stencil. Each stencil selector sets
 * ToolOperation to None and assigns one of six stencil instances. The two are therefore never
 * active together, which is the split the surface entity's press handler depends on. ResetDefaults
 * sizes every stencil from MaxToolRadius. Offset, Undo and Redo forward directly to MenuSculpting.
 */
using System;
using Ixbera.Base.Binding;
using Ixbera.Base.Input;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;

namespace Ixbera.Main.Sculpting
{
	public sealed class SculptingTools : CommandMenu
	{
		//################################################################################
		#region Properties
		//--------------------------------------------------------------------------------

		private MenuSculpting Sculpting { get; }

		//................................................................................

		private BrushInflate InflateBrush { get; }
		
		/// <summary>
		/// Brush instances are held so their Icon can go on the matching command. Each is built
		/// with the shared MenuSculpting.
		/// </summary>
		private BrushDeflate DeflateBrush { get; }
		
		private BrushFlatten FlattenBrush { get; }
		
		private BrushSmoothen SmoothenBrush { get; }

		//................................................................................

		private StencilEntity CuboidStencil { get; }
		
		/// <summary>
		/// Each stencil is one long-lived instance created in the constructor. Selecting a shape
		/// reuses it, so its size and position carry over between selections.
		/// </summary>
		private StencilEntity SphereStencil { get; }
		
		private StencilEntity CylinderStencil { get; }
		
		private StencilEntity ConeStencil { get; }
		
		private StencilEntity PyramidStencil { get; }
		
		private StencilEntity TorusStencil { get; }

		//................................................................................

		public ICommand NoneCommand { get; }
		
		/// <summary>
		/// Each ICommand property holds the command registered with AddCommand, so callers can
		/// reach a specific entry.
		/// </summary>
		public ICommand InflateCommand { get; }
		
		public ICommand DeflateCommand { get; }
		
		public ICommand FlattenCommand { get; }
		
		public ICommand SmoothenCommand { get; }
		
		public ICommand CuboidCommand { get; }
		
		public ICommand SphereCommand { get; }
		
		public ICommand CylinderCommand { get; }
		
		public ICommand ConeCommand { get; }
		
		public ICommand PyramidCommand { get; }
		
		public ICommand TorusCommand { get; }
		
		public ICommand OffsetCommand { get; }
		
		public ICommand UndoCommand { get; }
		
		public ICommand RedoCommand { get; }

		//--------------------------------------------------------------------------------
		#endregion
		
		//################################################################################
		#region Methods
		//--------------------------------------------------------------------------------

		public void ResetDefaults()
		{
			// Each block runs only if the stored stencil has the expected concrete type; otherwise
			// that shape is left unchanged. With MaxToolRadius 10 you get: a 20×20×20 cuboid;
			// sphere radius 10; cylinder radius 10, height 20; cone base radius 10, top 5, height
			// 10; pyramid base width 10, top 5, height 10; torus radius 20, thickness 5, swept 0
			// to 180.
			if (CuboidStencil is StencilCuboid cuboidStencil)
			{
				cuboidStencil.Width = Sculpting.MaxToolRadius * 2.00;
				cuboidStencil.Depth = Sculpting.MaxToolRadius * 2.00;
				cuboidStencil.Height = Sculpting.MaxToolRadius * 2.00;
			}
			if (SphereStencil is StencilSphere sphereStencil)
			{
				sphereStencil.Radius = Sculpting.MaxToolRadius;
			}
			if (CylinderStencil is StencilCylinder cylinderStencil)
			{
				cylinderStencil.Radius = Sculpting.MaxToolRadius;
				// Height comes from the radius just assigned, so it is always twice MaxToolRadius.
				cylinderStencil.Height = cylinderStencil.Radius * 2.00;
			}
			if (ConeStencil is StencilCone coneStencil)
			{
				coneStencil.RadiusBase = Sculpting.MaxToolRadius;
				coneStencil.RadiusTop = Sculpting.MaxToolRadius * 0.50;
				coneStencil.Height = Sculpting.MaxToolRadius;
			}
			if (PyramidStencil is StencilPyramid pyramidStencil)
			{
				pyramidStencil.WidthBase = Sculpting.MaxToolRadius;
				pyramidStencil.WidthTop = Sculpting.MaxToolRadius * 0.50;
				pyramidStencil.Height = Sculpting.MaxToolRadius;
			}
			if (TorusStencil is StencilTorus torusStencil)
			{
				torusStencil.Radius = Sculpting.MaxToolRadius * 2.00;
				torusStencil.Thickness = Sculpting.MaxToolRadius * 0.50;
				torusStencil.AngleStart = 0.00;
				torusStencil.AngleEnd = 180.00;
			}
		}
		
		private void None()
		{
			// Clears both the brush and the stencil, so a left press on the surface does nothing.
			Sculpting.ToolOperation = SculptingBrushOperation.None;
			Sculpting.Stencil = null;
		}
		
		private void Inflate()
		{
			// Clearing Stencil is required. Otherwise the press handler would keep placing the
			// stencil and never start an inflate stroke.
			Sculpting.ToolOperation = SculptingBrushOperation.Inflate;
			Sculpting.Stencil = null;
		}

		private void Deflate()
		{
			Sculpting.ToolOperation = SculptingBrushOperation.Deflate;
			Sculpting.Stencil = null;
		}

		private void Flatten()
		{
			Sculpting.ToolOperation = SculptingBrushOperation.Flatten;
			Sculpting.Stencil = null;
		}

		private void Smoothen()
		{
			Sculpting.ToolOperation = SculptingBrushOperation.Smoothen;
			Sculpting.Stencil = null;
		}

		public void Cuboid()
		{
			// ToolOperation is reset before the stencil is assigned so no brush stays armed.
			// ShowContextPanel is called on the newly assigned Stencil, which is the non-null
			// field set in the constructor.
			Sculpting.ToolOperation = SculptingBrushOperation.None;
			Sculpting.Stencil = CuboidStencil;
			Sculpting.Stencil.ShowContextPanel();
		}

		public void Sphere()
		{
			Sculpting.ToolOperation = SculptingBrushOperation.None;
			Sculpting.Stencil = SphereStencil;
			Sculpting.Stencil.ShowContextPanel();
		}

		public void Cylinder()
		{
			Sculpting.ToolOperation = SculptingBrushOperation.None;
			Sculpting.Stencil = CylinderStencil;
			Sculpting.Stencil.ShowContextPanel();
		}

		public void Cone()
		{
			Sculpting.ToolOperation = SculptingBrushOperation.None;
			Sculpting.Stencil = ConeStencil;
			Sculpting.Stencil.ShowContextPanel();
		}

		public void Pyramid()
		{
			Sculpting.ToolOperation = SculptingBrushOperation.None;
			Sculpting.Stencil = PyramidStencil;
			Sculpting.Stencil.ShowContextPanel();
		}

		public void Torus()
		{
			Sculpting.ToolOperation = SculptingBrushOperation.None;
			Sculpting.Stencil = TorusStencil;
			Sculpting.Stencil.ShowContextPanel();
		}

		public void Offset()
		{
			// Acts on the whole sculpt through MenuSculpting, whatever brush or stencil is
			// selected.
			Sculpting.ApplyOffset();
		}
		
		public void Undo()
		{
			Sculpting.Undo();
		}
		
		public void Redo()
		{
			Sculpting.Redo();
		}
		
		public SculptingTools(MenuSculpting sculpting)
		{
			// A null menu throws ArgumentNullException before anything else is built. Every brush,
			// stencil and action depends on it.
			Sculpting = sculpting ?? throw new ArgumentNullException(nameof(sculpting));

			Caption = "Sculpting";
			
			// Brushes are created before their commands because each command reads the brush's
			// Icon.
			InflateBrush = new BrushInflate(Sculpting);
			DeflateBrush = new BrushDeflate(Sculpting);
			FlattenBrush = new BrushFlatten(Sculpting);
			SmoothenBrush = new BrushSmoothen(Sculpting);

			Command noneCommand = new Command { Caption = Format.Caption("None"), Description = $"Deselects the current brush or stencil.",
				Glyph = GlyphType.SculptingBrushNone, Action = None, Requirements = 4 };
			AddCommand(NoneCommand = noneCommand);

			Command inflateCommand = new Command { Caption = Format.Caption("Inflate"), Description = $"Selects the inflate brush.",
				Icon = InflateBrush.Icon, Glyph = GlyphType.SculptingBrushInflate, Action = Inflate, Requirements = 4 };
			AddCommand(InflateCommand = inflateCommand);
			
			Command deflateCommand = new Command { Caption = Format.Caption("Deflate"), Description = $"Selects the deflate brush.",
				Icon = DeflateBrush.Icon, Glyph = GlyphType.SculptingBrushDeflate, Action = Deflate, Requirements = 4 };
			AddCommand(DeflateCommand = deflateCommand);
			
			Command flattenCommand = new Command { Caption = Format.Caption("Flatten"), Description = $"Selects the flatten brush.",
				Icon = FlattenBrush.Icon, Glyph = GlyphType.SculptingBrushFlatten, Action = Flatten, Requirements = 4 };
			AddCommand(FlattenCommand = flattenCommand);
			
			Command smoothenCommand = new Command { Caption = Format.Caption("Smoothen"), Description = $"Selects the smoothen brush.",
				Icon = SmoothenBrush.Icon, Glyph = GlyphType.SculptingBrushSmoothen, Action = Smoothen, Requirements = 4 };
			AddCommand(SmoothenCommand = smoothenCommand);
			
			// Stencils are built here, after the brush commands but before the stencil commands,
			// which read each stencil's Icon.
			CuboidStencil = new StencilCuboid(Sculpting);
			SphereStencil = new StencilSphere(Sculpting);
			CylinderStencil = new StencilCylinder(Sculpting);
			ConeStencil = new StencilCone(Sculpting);
			PyramidStencil = new StencilPyramid(Sculpting);
			TorusStencil = new StencilTorus(Sculpting);

			Command cuboidCommand = new Command { Caption = Format.Caption("Cuboid"), Description = $"Selects the cuboid stencil.",
				Icon = CuboidStencil.Icon, Glyph = GlyphType.ModelingPrimitiveCuboid, Action = Cuboid, Requirements = 4 };
			AddCommand(CuboidCommand = cuboidCommand);

			Command sphereCommand = new Command { Caption = Format.Caption("Sphere"), Description = $"Selects the sphere stencil.",
				Icon = SphereStencil.Icon, Glyph = GlyphType.ModelingPrimitiveSphere, Action = Sphere, Requirements = 4 };
			AddCommand(SphereCommand = sphereCommand);

			Command cylinderCommand = new Command { Caption = Format.Caption("Cylinder"), Description = $"Selects the cylinder stencil.",
				Icon = CylinderStencil.Icon, Glyph = GlyphType.ModelingPrimitiveCylinder, Action = Cylinder, Requirements = 4 };
			AddCommand(CylinderCommand = cylinderCommand);

			Command coneCommand = new Command { Caption = Format.Caption("Cone"), Description = $"Selects the cone stencil.",
				Icon = ConeStencil.Icon, Glyph = GlyphType.ModelingPrimitiveCone, Action = Cone, Requirements = 4 };
			AddCommand(ConeCommand = coneCommand);

			Command pyramidCommand = new Command { Caption = Format.Caption("Pyramid"), Description = $"Selects the pyramid stencil.",
				Icon = PyramidStencil.Icon, Glyph = GlyphType.ModelingPrimitivePyramid, Action = Pyramid, Requirements = 4 };
			AddCommand(PyramidCommand = pyramidCommand);

			Command torusCommand = new Command { Caption = Format.Caption("Torus"), Description = $"Selects the torus stencil.",
				Icon = TorusStencil.Icon, Glyph = GlyphType.ModelingPrimitiveTorus, Action = Torus, Requirements = 4 };
			AddCommand(TorusCommand = torusCommand);
			
			Command offsetCommand = new Command { Caption = Format.Caption("Offset"), Description = $"Applies an offset to the entire surface of the sculpt.",
				Glyph = GlyphType.SculptingApplyOffset, Action = Offset, Requirements = 4 };
			AddCommand(OffsetCommand = offsetCommand);

			// Undo and Redo use named render icons and hotkeys rather than an icon from a tool
			// instance. Commands are added in the order written here.
			Command undoCommand = new Command { Caption = Format.Caption("Undo"), Description = $"Removes the latest operation from the undo stack and reverts its execution.",
				Icon = new RenderIcon("SculptingOperationUndo"),
				Glyph = GlyphType.SculptingUndo, Hotkey = new Hotkey("Control + Z"), Action = Undo, Requirements = 4 };
			AddCommand(UndoCommand = undoCommand);
			
			Command redoCommand = new Command { Caption = Format.Caption("Redo"), Description = $"Removes the latest operation from the redo stack and executes it again.",
				Icon = new RenderIcon("SculptingOperationRedo"),
				Glyph = GlyphType.SculptingRedo, Hotkey = new Hotkey("Control + Shift + Z"), Action = Redo, Requirements = 4 };
			AddCommand(RedoCommand = redoCommand);
		}
	}
	
	//--------------------------------------------------------------------------------
	#endregion
}
