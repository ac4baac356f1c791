/*
 * Defines two editor gizmo entities built on GizmoEntity. GizmoArrow exposes position, direction
 * and length properties. A change to any of them rebuilds a three-segment wireframe arrow, which
 * is modelled along +X2 and then rotated onto Direction and moved to Position. GizmoVertex draws a
 * small billboarded plane whose position is linked to the transform's global position, and it
 * toggles its tint on right-click. Both set up their per-view-mode surface and wireframe rendering
 * in their constructors before building the first mesh.
 */
using System;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;
using Ixbera.Main.Engine;
using Ixbera.Main.Input;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;

namespace Ixbera.Main.Design {
	public sealed class GizmoArrow : GizmoEntity {
		public Real3 Position {
			get => PositionProperty.Value;
			set => PositionProperty.Value = value;
		}
		public Real3 Direction {
			get => DirectionProperty.Value;
			set => DirectionProperty.Value = value;
		}
		public double Length {
			get => LengthProperty.Value;
			set => LengthProperty.Value = value;
		}
		public IPropertyReal3 PositionProperty {
			get;
		}
		public IPropertyReal3 DirectionProperty {
			get;
		}
		public IPropertyReal LengthProperty {
			get;
		}
		/// <summary>
		/// Only the Design view's surface is configured here, and it is hidden, so in that view the
		/// arrow shows only through its wireframe; other view modes are left untouched by this
		/// class.
		/// </summary>
		private void CreateSurfaceConfig() {
			SurfaceConfig sc;
			sc = GetSurfaceConfig(ViewMode.Design);
			sc.Tint = new Color(1.0, 1.0, 1.0, 0.5);
			sc.Graticule = Logical.False;
			sc.Pointer = Logical.False;
			sc.Clipped = Logical.False;
			sc.Bounding = BoundingMode.None;
			sc.Visible = Logical.False;
			sc.Mapping = MappingMode.None;
			sc.Rescaling = Logical.False;
			sc.Billboard = Logical.False;
			sc.Filling = FillingMode.Faces;
			sc.Culling = CullingMode.BackFaces;
			sc.Blending = BlendingMode.Translucent;
			sc.Lighting = LightingMode.Unlit;
			sc.RenderLayer = 100ul;
		}
		/// <summary>
		/// The Design view gets half-transparent orange lines of thickness 2.0, visible, on the
		/// same render layer 100 as the hidden surface.
		/// </summary>
		private void CreateWireframeConfig() {
			WireframeConfig wc;
			wc = GetWireframeConfig(ViewMode.Design);
			wc.Tint = new Color(1.0, 0.5, 0.0, 0.5);
			wc.Thickness = 2.0;
			wc.Clipped = Logical.False;
			wc.Billboard = Logical.False;
			wc.Bounding = BoundingMode.None;
			wc.Visible = Logical.True;
			wc.Blending = BlendingMode.Translucent;
			wc.RenderLayer = 100ul;
		}
		private void UpdateMesh() {
			// With no mesh, nothing is built and the property change has no visible effect.
			if(Mesh == null) {
				return;
			}
			double
				arrowHeadSize,
				arrowShaftSize;
			Real3
				arrowHeadVertex0,
				arrowHeadVertex1,
				arrowShaftVertex0;
			Real3[]
				Positions;
			Real3[]
				Normals;
			Natural2[]
				Indices;
			// The head takes a sixth of the length and the shaft the rest. For example, Length 6
			// gives head 1 and shaft 5, so the vertices are (0,0,0), (0,6,0), (-1,5,0) and
			// (1,5,0).
			arrowHeadSize = Length / 6.0;
			arrowShaftSize = Length - arrowHeadSize;
			arrowHeadVertex0 = new Real3(0.0, 0.0, 0.0);
			arrowHeadVertex1 = new Real3(0.0, Length, 0.0);
			arrowShaftVertex0 = new Real3(-arrowHeadSize, arrowShaftSize, 0.0);
			// The arrow is built in local space from the origin along +X2; the last two points are
			// the ends of the two head strokes, mirrored across the X2 axis at the shaft height.
			Positions = new Real3[] {
				arrowHeadVertex0,
				arrowHeadVertex1,
				arrowShaftVertex0,
				Real3.PositiveX1 * arrowHeadSize + Real3.PositiveX2 * arrowShaftSize
			};
			// All four normals are +X3, the normal of the X1-X2 plane the arrow lies in.
			Normals = new Real3[] {
				Real3.PositiveX3,
				Real3.PositiveX3,
				Real3.PositiveX3,
				Real3.PositiveX3
			};
			// Segment 0-1 is the full-length line from origin to tip; 1-2 and 1-3 run from the tip
			// back to the two head points.
			Indices = new Natural2[] {
				new Natural2(0, 1),
				new Natural2(1, 2),
				new Natural2(1, 3)
			};
			// The counts must match the arrays: 4 vertices and 3 segments. The transform that
			// follows keeps unit scale, rotates +X2 onto Direction with a tolerance of 0.000001,
			// and moves the origin to Position, so the arrow's tail sits at Position.
			Mesh.SetWireframeData(4, 3, Positions, Normals, Indices);
			//Provide translation
			Mesh.ApplyTransform(Real3.One, Quaternion.FromDirections(Real3.PositiveX2, Direction, 0.000001), Position);
		}
		/// <summary>
		/// Shared by all three properties; any change rebuilds the whole mesh from the current
		/// values.
		/// </summary>
		private void HandleParameterChanged(object sender, EventArgs e) {
			UpdateMesh();
		}
		public GizmoArrow() : base() {
			IPropertyReal3 propertyReal3;
			IPropertyReal propertyReal1;
			PropertyReal3 positionProperty;
			PropertyReal3 directionProperty;
			PropertyReal lengthProperty;
			positionProperty = new PropertyReal3() {
				Caption = Format.Caption("Position")
			};
			positionProperty.Value = Real3.Zero;
			propertyReal3 = positionProperty;
			PositionProperty = positionProperty;
			AddFeature(propertyReal3);
			directionProperty = new PropertyReal3() {
				Caption = Format.Caption("Direction")
			};
			// The coercion keeps Direction a unit vector: a vector within 0.000001 of zero becomes
			// +X1, and anything else is normalized, so (0,3,0) becomes (0,1,0).
			directionProperty.Coercion = new Func<Real3, Real3>((Real3 v) => {
				return
					Function.IsApproxZero(v, 0.000001) ? Real3.PositiveX1 : Function.Normalization(v);
			});
			// The initial direction is +X1 while the mesh is modelled along +X2; the rotation in
			// UpdateMesh bridges the two.
			directionProperty.Value = Real3.PositiveX1;
			propertyReal3 = directionProperty;
			DirectionProperty = directionProperty;
			AddFeature(propertyReal3);
			lengthProperty = new PropertyReal() {
				Caption = Format.Caption("Length")
			};
			// Zero or negative lengths become 1.0, so UpdateMesh gets a positive length to split
			// into head and shaft.
			lengthProperty.Coercion = new Func<double, double>((double v) => {
				return
					v > 0.0 ? v : 1.0;
			});
			lengthProperty.Value = 1.0;
			propertyReal1 = lengthProperty;
			LengthProperty = lengthProperty;
			AddFeature(propertyReal1);
			// Handlers are attached only after the initial values are assigned, so those
			// assignments do not each rebuild the mesh; the UpdateMesh call at the end builds it
			// once, after the render configs exist.
			positionProperty.ValueChanged += HandleParameterChanged;
			directionProperty.ValueChanged += HandleParameterChanged;
			lengthProperty.ValueChanged += HandleParameterChanged;
			CreateSurfaceConfig();
			CreateWireframeConfig();
			UpdateMesh();
		}
	}
	public sealed class GizmoVertex : GizmoEntity {
		public Real3 Position {
			get => PositionProperty.Value;
			set => PositionProperty.Value = value;
		}
		public PropertyReal3 PositionProperty {
			get;
		}
		/// <summary>
		/// Writes the same unlit, opaque, billboarded, rescaled and unculled surface setup with the
		/// given tint to six view modes. Only Model and Design are visible; Sculpting, Projection,
		/// Isosurface and Custom stay hidden. Calling it again rewrites everything, but only the
		/// tint differs between calls.
		/// </summary>
		private void UpdateSurfaceConfig(Color Tint) {
			SurfaceConfig sc;
			sc = GetSurfaceConfig(ViewMode.Model);
			sc.Tint = Tint;
			sc.Graticule = Logical.False;
			sc.Pointer = Logical.False;
			sc.Clipped = Logical.False;
			sc.Bounding = BoundingMode.None;
			sc.Visible = Logical.True;
			sc.Mapping = MappingMode.None;
			sc.Rescaling = Logical.True;
			sc.Billboard = Logical.True;
			sc.Filling = FillingMode.Faces;
			sc.Culling = CullingMode.None;
			sc.Blending = BlendingMode.Opaque;
			sc.Lighting = LightingMode.Unlit;
			sc.RenderLayer = 100ul;
			sc = GetSurfaceConfig(ViewMode.Design);
			sc.Tint = Tint;
			sc.Graticule = Logical.False;
			sc.Pointer = Logical.False;
			sc.Clipped = Logical.False;
			sc.Bounding = BoundingMode.None;
			sc.Visible = Logical.True;
			sc.Mapping = MappingMode.None;
			sc.Rescaling = Logical.True;
			sc.Billboard = Logical.True;
			sc.Filling = FillingMode.Faces;
			sc.Culling = CullingMode.None;
			sc.Blending = BlendingMode.Opaque;
			sc.Lighting = LightingMode.Unlit;
			sc.RenderLayer = 100ul;
			sc = GetSurfaceConfig(ViewMode.Sculpting);
			sc.Tint = Tint;
			sc.Graticule = Logical.False;
			sc.Pointer = Logical.False;
			sc.Clipped = Logical.False;
			sc.Bounding = BoundingMode.None;
			sc.Visible = Logical.False;
			sc.Mapping = MappingMode.None;
			sc.Rescaling = Logical.True;
			sc.Billboard = Logical.True;
			sc.Filling = FillingMode.Faces;
			sc.Culling = CullingMode.None;
			sc.Blending = BlendingMode.Opaque;
			sc.Lighting = LightingMode.Unlit;
			sc.RenderLayer = 100ul;
			sc = GetSurfaceConfig(ViewMode.Projection);
			sc.Tint = Tint;
			sc.Graticule = Logical.False;
			sc.Pointer = Logical.False;
			sc.Clipped = Logical.False;
			sc.Bounding = BoundingMode.None;
			sc.Visible = Logical.False;
			sc.Mapping = MappingMode.None;
			sc.Rescaling = Logical.True;
			sc.Billboard = Logical.True;
			sc.Filling = FillingMode.Faces;
			sc.Culling = CullingMode.None;
			sc.Blending = BlendingMode.Opaque;
			sc.Lighting = LightingMode.Unlit;
			sc.RenderLayer = 100ul;
			sc = GetSurfaceConfig(ViewMode.Isosurface);
			sc.Tint = Tint;
			sc.Graticule = Logical.False;
			sc.Pointer = Logical.False;
			sc.Clipped = Logical.False;
			sc.Bounding = BoundingMode.None;
			sc.Visible = Logical.False;
			sc.Mapping = MappingMode.None;
			sc.Rescaling = Logical.True;
			sc.Billboard = Logical.True;
			sc.Filling = FillingMode.Faces;
			sc.Culling = CullingMode.None;
			sc.Blending = BlendingMode.Opaque;
			sc.Lighting = LightingMode.Unlit;
			sc.RenderLayer = 100ul;
			sc = GetSurfaceConfig(ViewMode.Custom);
			sc.Tint = Tint;
			sc.Graticule = Logical.False;
			sc.Pointer = Logical.False;
			sc.Clipped = Logical.False;
			sc.Bounding = BoundingMode.None;
			sc.Visible = Logical.False;
			sc.Mapping = MappingMode.None;
			sc.Rescaling = Logical.True;
			sc.Billboard = Logical.True;
			sc.Filling = FillingMode.Faces;
			sc.Culling = CullingMode.None;
			sc.Blending = BlendingMode.Opaque;
			sc.Lighting = LightingMode.Unlit;
			sc.RenderLayer = 100ul;
		}
		/// <summary>
		/// Covers the same six view modes with the wireframe hidden in each, so the vertex shows
		/// only as its filled surface where that is visible.
		/// </summary>
		private void UpdateWireframeConfig(Color Tint) {
			WireframeConfig wc;
			wc = GetWireframeConfig(ViewMode.Model);
			wc.Tint = Tint;
			wc.Thickness = 2.0;
			wc.Clipped = Logical.False;
			wc.Bounding = BoundingMode.None;
			wc.Visible = Logical.False;
			wc.Billboard = Logical.True;
			wc.Blending = BlendingMode.Opaque;
			wc.RenderLayer = 100ul;
			wc = GetWireframeConfig(ViewMode.Design);
			wc.Tint = Tint;
			wc.Thickness = 2.0;
			wc.Clipped = Logical.False;
			wc.Bounding = BoundingMode.None;
			wc.Visible = Logical.False;
			wc.Billboard = Logical.True;
			wc.Blending = BlendingMode.Opaque;
			wc.RenderLayer = 100ul;
			wc = GetWireframeConfig(ViewMode.Sculpting);
			wc.Tint = Tint;
			wc.Thickness = 2.0;
			wc.Clipped = Logical.False;
			wc.Bounding = BoundingMode.None;
			wc.Visible = Logical.False;
			wc.Billboard = Logical.True;
			wc.Blending = BlendingMode.Opaque;
			wc.RenderLayer = 100ul;
			wc = GetWireframeConfig(ViewMode.Projection);
			wc.Tint = Tint;
			wc.Thickness = 2.0;
			wc.Clipped = Logical.False;
			wc.Bounding = BoundingMode.None;
			wc.Visible = Logical.False;
			wc.Billboard = Logical.True;
			wc.Blending = BlendingMode.Opaque;
			wc.RenderLayer = 100ul;
			wc = GetWireframeConfig(ViewMode.Isosurface);
			wc.Tint = Tint;
			wc.Thickness = 2.0;
			wc.Clipped = Logical.False;
			wc.Bounding = BoundingMode.None;
			wc.Visible = Logical.False;
			wc.Billboard = Logical.True;
			wc.Blending = BlendingMode.Opaque;
			wc.RenderLayer = 100ul;
			wc = GetWireframeConfig(ViewMode.Custom);
			wc.Tint = Tint;
			wc.Thickness = 2.0;
			wc.Clipped = Logical.False;
			wc.Bounding = BoundingMode.None;
			wc.Visible = Logical.False;
			wc.Billboard = Logical.True;
			wc.Blending = BlendingMode.Opaque;
			wc.RenderLayer = 100ul;
		}
		private void UpdateMesh() {
			if(Mesh == null) {
				return;
			}
			// A plane of size 0.2 at the local origin with normal +X3 is built into the mesh;
			// placement comes from the entity's transform.
			MeshBuilder.CreatePlane(Mesh, Real3.Zero, Real3.PositiveX3, 0.2);
		}
		protected override void OnMouseButtonPressed(MouseButtonEventArgs e) {
			// Right-click flips Active and retints the surface in every configured view: green (0,
			// 0.75, 0.25) while active, white otherwise. The hidden wireframe keeps its original
			// tint.
			if(e.Button == Ixbera.Base.Input.MouseButton.Right) {
				Active = !Active;
				if(Active) {
					UpdateSurfaceConfig(new Color(0.0, 0.75, 0.25, 1.0));
				}
				else {
					UpdateSurfaceConfig(new Color(1.0, 1.0, 1.0, 1.0));
				}
			}
		}
		protected override void OnMouseCursorMoved(MouseCursorEventArgs e) {
		}
		public GizmoVertex() : base() {
			PropertyReal3 positionProperty;
			// The position property is linked to Transform.GlobalPositionProperty through Source,
			// and no default value is assigned here.
			positionProperty = new PropertyReal3() {
				Caption = Format.Caption("Position"),
				Source = Transform.GlobalPositionProperty
			};
			PositionProperty = positionProperty;
			AddFeature(positionProperty);
			// Starts with the green tint, the same one used when Active is switched on.
			UpdateSurfaceConfig(new Color(0.0, 0.75, 0.25, 1.0));
			UpdateWireframeConfig(new Color(0.0, 0.75, 0.25, 1.0));
			UpdateMesh();
		}
	}
}
