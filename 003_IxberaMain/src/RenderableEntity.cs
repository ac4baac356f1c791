using System;
using System.Collections.Generic;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;
using Ixbera.Main.Design;
using Ixbera.Main.Engine;
using Ixbera.Main.Input;

namespace Ixbera.Main
{
    /// <summary>
    /// Represents a visual entity that can be rendered in the scene.
    /// </summary>
    public abstract class RenderableEntity : VisualEntity
    {
        // Properties

        /// <summary>
        /// Gets or sets the render mesh.
        /// </summary>
        /// <value>The render mesh.</value>
        public IRenderMesh Mesh
        {
            // Returns null when the stored value is not an IRenderMesh.
            get { return MeshProperty.Value as IRenderMesh; }
            set { MeshProperty.Value = value; }
        }

        /// <summary>
        /// Gets the custom surface configuration.
        /// </summary>
        public SurfaceConfig CustomSurfaceConfig => CustomSurfaceConfigProperty?.Value as SurfaceConfig;

        /// <summary>
        /// Gets the custom wireframe configuration.
        /// </summary>
        public WireframeConfig CustomWireframeConfig => CustomWireframeConfigProperty?.Value as WireframeConfig;


        // Attributes

        /// <summary>
        /// Gets the mesh property.
        /// </summary>
        /// <value>The mesh property.</value>
        public IPropertyEntity MeshProperty { get; }

        /// <summary>
        /// Gets the custom surface config property.
        /// </summary>
        public IPropertyEntity CustomSurfaceConfigProperty { get; }

        /// <summary>
        /// Gets the custom wireframe config property.
        /// </summary>
        public IPropertyEntity CustomWireframeConfigProperty { get; }

        // Dictionaries to store view settings for each ViewMode
        private Dictionary<ViewMode, SurfaceConfig> SurfaceConfigs { get; } = new Dictionary<ViewMode, SurfaceConfig>();
        private Dictionary<ViewMode, WireframeConfig> WireframeConfigs { get; } = new Dictionary<ViewMode, WireframeConfig>();

        // Methods

        /// <summary>
        /// Retrieves the custom surface configuration.
        /// </summary>
        /// <param name="viewMode">The view mode.</param>
        public SurfaceConfig GetSurfaceConfig(ViewMode viewMode)
        {
            // Configurations are created on first request and kept, so repeated calls for one view
            // mode return the same instance and edits to it persist.
            if (!SurfaceConfigs.TryGetValue(viewMode, out var configuration))
            {
                configuration = new SurfaceConfig();
                SurfaceConfigs[viewMode] = configuration;
            }
            return configuration;
        }

        /// <summary>
        /// Retrieves the custom wireframe configuration.
        /// </summary>
        /// <param name="viewMode">The view mode.</param>
        public WireframeConfig GetWireframeConfig(ViewMode viewMode)
        {
            // Same lazy per-view-mode creation as for surface configurations.
            if (!WireframeConfigs.TryGetValue(viewMode, out var configuration))
            {
                configuration = new WireframeConfig();
                WireframeConfigs[viewMode] = configuration;
            }
            return configuration;
        }

        /// <summary>
        /// Rotates the render entity around its X axis asynchronously at a specified speed.
        /// </summary>
        /// <param name="speed">The rotation speed.</param>
        /// <returns>An ITask representing the asynchronous operation.</returns>
        public ITask Rotate(double speed)
        {
            // The loop has no exit condition and ends only through info.CheckStatus. The angle
            // grows by speed every pass, roughly every 10 ms. For example, speed 0.01 adds about
            // 1.0 per second.
            return new ParallelTask("Entity Rotation", info =>
            {
                // Start a loop that rotates the entity

                double angle = 0.0;
                while (true)
                {
                    angle += speed;
                    // The rotation is absolute about the X axis, so each pass replaces any other
                    // global rotation the entity had.
                    Quaternion rotation = Quaternion.FromAxisAngle(Real3.PositiveX3, angle);
                    Transform.GlobalRotation = rotation;

                    // Check if the task should be aborted
                    info.CheckStatus();

                    // Sleep to control the rotation speed
                    System.Threading.Thread.Sleep(10);
                }
            });
        }

        // Event Handling

        /// <summary>
        /// Handles the change of visibility of the entity and its children.
        /// </summary>
        private void HandleVisibleChanged(object sender, ValueChangedArgs<Logical> e)
        {
            // Only direct children that are RenderableEntity are updated. Deeper levels follow
            // through each child's own handler.
            foreach (WorkspaceEntity entity in Children)
            {
                if (entity is RenderableEntity renderable)
                {
                    renderable.Visible = this.Visible;
                }
            }
        }

        // Constructors

        /// <summary>
        /// Initializes a new instance of the RenderableEntity class.
        /// </summary>
        public RenderableEntity()
        {
            // Initialize view settings

            SurfaceConfigs[ViewMode.Custom] = new SurfaceConfig();
            // The Custom entries must exist before the properties below, which hold these same
            // instances. GetSurfaceConfig(ViewMode.Custom) and CustomSurfaceConfig therefore refer
            // to one object.
            WireframeConfigs[ViewMode.Custom] = new WireframeConfig();

            // Initialize attributes

            MeshProperty = new PropertyEntity
            {
                Caption = "Mesh",
                Type = typeof(IRenderMesh),
                Value = Application.Instance.ModelingKernel.CreateRenderMesh(),
                Editable = false
            };
            AddFeature(MeshProperty);

            // Mutable is false, so this property keeps pointing at the Custom dictionary entry.
            CustomSurfaceConfigProperty = new PropertyEntity
            {
                Caption = "CustomSurfaceConfig",
                Value = SurfaceConfigs[ViewMode.Custom],
                Mutable = false
            };
            AddFeature(CustomSurfaceConfigProperty);

            CustomWireframeConfigProperty = new PropertyEntity
            {
                Caption = "CustomWireframeConfig",
                Value = WireframeConfigs[ViewMode.Custom],
                Mutable = false
            };
            AddFeature(CustomWireframeConfigProperty);

            // Subscribed last, so changes made during construction do not reach children.
            VisibleProperty.ValueChanged += HandleVisibleChanged;
        }
    }
}
