/*
 * Holds the settings for cutting a 3D model as bindable property objects and exposes four commands
 * that act on the cutting body. Each typed property is a thin wrapper over its property object,
 * and enum values are stored as unsigned numbers. The constructor creates every property with its
 * default, registers it through AddFeature, and then wires each command to a private method. The
 * Box and Cylinder commands find or create a clipping body in the current project's workspace and
 * store it in VolumeEntity. The two enclose commands then resize that body to the bounds of the
 * models or the layout, so they only have an effect once a box or cylinder has been chosen.
 */
using System;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Design;

namespace Ixbera.Main.Engine
{
    /// <summary>
    /// Konfiguration für den Schnitt bzw. das Zuschneiden eines 3D-Modells.
    /// </summary>
    public sealed class ClippingConfig : Ixbera.Main.Binding.PresentableEntity
    {
        /// <summary>
        /// Gibt den Typ der ClippingConfig an.
        /// </summary>
        public ClippingOperationMode OperationMode
        {
            get
            {
                // The enumeration property holds its value as an unsigned number, so it is cast
                // back to the enum type on read.
                return (ClippingOperationMode)this.OperationModeProperty.Value;
            }
            set
            {
                // The enum is widened to ulong because that is the form the enumeration property
                // stores, as the zero defaults in the constructor also show.
                this.OperationModeProperty.Value = (ulong)value;
            }
        }

        /// <summary>
        /// Gibt den Typ der Einfärbung an.
        /// </summary>
        public ClippingColorationMode ColorationMode
        {
            get
            {
                return (ClippingColorationMode)this.ColorationModeProperty.Value;
            }
            set
            {
                this.ColorationModeProperty.Value = (ulong)value;
            }
        }

        /// <summary>
        /// Gibt die Farbe für den Schnitt an.
        /// </summary>
        public Color SectionTint
        {
            get
            {
                return this.SectionTintProperty.Value;
            }
            set
            {
                this.SectionTintProperty.Value = value;
            }
        }

        /// <summary>
        /// Gibt die Opazität der ModelHull an.
        /// </summary>
        public Double ShellOpacity
        {
            get
            {
                // Values go through the coercion set in the constructor, which clamps them to the
                // range 0 to 1, so an assignment of 1.5 is held as 1.
                return (this.ShellOpacityProperty.Value);
            }
            set
            {
                this.ShellOpacityProperty.Value = value;
            }
        }

        /// <summary>
        /// Gibt an, ob die ModelHull angezeigt werden soll.
        /// </summary>
        public Ixbera.Base.Logical PreserveShell
        {
            get
            {
                return this.PreserveShellProperty.Value;
            }
            set
            {
                this.PreserveShellProperty.Value = value;
            }
        }

        /// <summary>
        /// Gibt an, ob das Schnittvolumen angezeigt werden soll.
        /// </summary>
        public Ixbera.Base.Logical ShowVolume
        {
            get
            {
                return (this.ShowVolumeProperty.Value);
            }
            set
            {
                this.ShowVolumeProperty.Value = value;
            }
        }

        /// <summary>
        /// Gibt die WorkspaceEntity an, die den Schnittkörper repräsentiert.
        /// Muss ein ClippingCylinder oder ClippingBox sein.
        /// </summary>
        public WorkspaceEntity VolumeEntity
        {
            get
            {
                // The cast with as yields null when no entity is set or the stored entity is not a
                // WorkspaceEntity, so callers must handle null.
                return this.VolumeEntityProperty.Value as WorkspaceEntity;
            }
            set
            {
                this.VolumeEntityProperty.Value = value;
            }
        }

        /// <summary>
        /// Property für den Schnitttyp 
        /// </summary>
        public Ixbera.Base.Binding.PropertyEnumeration OperationModeProperty
        {
            get;
        }

        /// <summary>
        /// Property für den Rendertyp 
        /// </summary>
        public Ixbera.Base.Binding.PropertyEnumeration RenderModeProperty
        {
            get;
        }

        /// <summary>
        /// Property für die Einfärbung 
        /// </summary>
        public Ixbera.Base.Binding.PropertyEnumeration ColorationModeProperty
        {
            get;
        }

        /// <summary>
        /// Property für die Einfärbung der Schnittflächen 
        /// </summary>
        public Ixbera.Base.Binding.PropertyColor SectionTintProperty
        {
            get;
        }

        /// <summary>
        /// Property für die Opacity der ModelHull 
        /// </summary>
        public PropertyReal ShellOpacityProperty
        {
            get;
        }

        /// <summary>
        /// Property für die Sichtbarkeit von ModelHull 
        /// </summary>
        public Ixbera.Base.Binding.PropertyLogical PreserveShellProperty
        {
            get;
        }

        /// <summary>
        /// Property für die Sichtbarkeit des Schnittvolumens 
        /// </summary>
        public Ixbera.Base.Binding.PropertyLogical ShowVolumeProperty
        {
            get;
        }

        /// <summary>
        /// Property für die VolumeEntity 
        /// </summary>
        public Ixbera.Base.Binding.PropertyEntity VolumeEntityProperty
        {
            get;
        }

        /// <summary>
        /// Command zum Herumziehen ("Einhüllen") um die Modelle
        /// </summary>
        public Ixbera.Base.Binding.Command EncloseModelsCommand
        {
            get;
        }

        /// <summary>
        /// Command zum Herumziehen ("Einhüllen") um das Layout
        /// </summary>
        public Ixbera.Base.Binding.Command EncloseLayoutCommand
        {
            get;
        }

        /// <summary>
        /// Command zum Wählen eines Quaders als Schnittkörper
        /// </summary>
        public Ixbera.Base.Binding.Command BoxCommand
        {
            get;
        }

        /// <summary>
        /// Command zum Wählen eines Zylinders als Schnittkörper
        /// </summary>
        public Ixbera.Base.Binding.Command CylinderCommand
        {
            get;
        }

        #region Utilities

        /// <summary>
        /// Passt den Schnittkörper an die Grenzen aller Modelle an.
        /// </summary>
        private void EncloseModels()
        {
            // Starts from an empty box and unions in the world-space bounds of each model, so with
            // no usable models the empty box is what gets passed on to the clipping body.
            Project project = Application.Instance.ProjectManager.CurrentData;
            AlignedBox bounds = AlignedBox.Empty;
            // Entries that are not a Model, or whose Data is null, are skipped and do not widen
            // the bounds.
            foreach (IEntity entity in project.Data.Models)
                if (entity is Model m && m.Data != null)
                {
                    Real3 translate = m.Data.Translation;
                    Quaternion rotate = m.Data.Rotation;
                    // Builds the model's placement from its scale, rotation and translation so the
                    // mesh's local bounds can be moved into project space.
                    Real4x4 transform = Real4x4.AffineTransformation(m.Data.Scale, rotate, translate);
                    // The transformed mesh box is merged into the running bounds with the union
                    // operator, so the result encloses every model seen so far.
                    bounds |= AlignedBox.Transformation(m.Data.Mesh.Bounds, transform);
                }

            // Only a box or a cylinder is resized; if no clipping body has been chosen yet, or it
            // is of another type, the computed bounds are discarded.
            if (this.VolumeEntity is ClippingBox box)
            {
                box.ResetVolume(bounds);
            }
            else if (this.VolumeEntity is ClippingCylinder cylinder)
            {
                cylinder.ResetVolume(bounds);
            }
        }

        /// <summary>
        /// Passt den Schnittkörper an die Grenzen des Layouts an.
        /// </summary>
        private void EncloseLayout()
        {
            // Takes the layout bounds in a single call, then resizes the clipping body in the same
            // way as EncloseModels.
            AlignedBox bounds = Application.Instance.ProjectManager.CurrentData.Basics.FindBounds(false);
            if (this.VolumeEntity is ClippingBox box)
            {
                box.ResetVolume(bounds);
            }
            else if (this.VolumeEntity is ClippingCylinder cylinder)
            {
                cylinder.ResetVolume(bounds);
            }
        }

        /// <summary>
        /// Makes a clipping box the active cutting body, reusing one already in the workspace so
        /// repeated use does not create duplicates.
        /// </summary>
        private void Box()
        {
            ProjectWorkspace workspace = Application.Instance.ProjectManager.CurrentData.Workspace;

            WorkspaceEntity entity = workspace.Find(typeof(ClippingBox));

            if (entity == null)
            {
                // A new box is attached to the workspace by setting its parent to the workspace
                // root.
                entity = new ClippingBox();
                entity.Parent = workspace.Root;
            }

            // Replaces the active volume; a previously chosen cylinder is not removed from the
            // workspace.
            this.VolumeEntity = entity;
        }

        /// <summary>
        /// Makes a clipping cylinder the active cutting body, following the same find-or-create
        /// steps as Box.
        /// </summary>
        private void Cylinder()
        {
            ProjectWorkspace workspace = Application.Instance.ProjectManager.CurrentData.Workspace;

            WorkspaceEntity entity = workspace.Find(typeof(ClippingCylinder));

            if (entity == null)
            {
                // A new cylinder is attached to the workspace by setting its parent to the
                // workspace root.
                entity = new ClippingCylinder();
                entity.Parent = workspace.Root;
            }

            this.VolumeEntity = entity;
        }
        #endregion

        /// <summary>
        /// Erzeugt eine neue Instanz.
        /// </summary>
        public ClippingConfig()
            : base(UniqueId.CreateFromPRNG())
        {
            // The same local variable is reused for each enumeration property; the property
            // getters keep their own references.
            PropertyEnumeration prop;

            prop = new PropertyEnumeration
            {
                Caption = Format.Caption(nameof(this.OperationMode)),
                Type = typeof(ClippingOperationMode)
            };
            // Starts at the enum member whose numeric value is 0.
            prop.Value = 0;
            this.AddFeature(prop, -1);
            this.OperationModeProperty = prop;

            prop = new PropertyEnumeration
            {
                Caption = Format.Caption(nameof(this.ColorationMode)),
                Type = typeof(ClippingColorationMode)
            };
            prop.Value = 0;
            this.AddFeature(prop, -1);
            this.ColorationModeProperty = prop;

            // Captions for all properties and commands are derived from member names through
            // Format.Caption.
            PropertyColor prop_c;

            prop_c = new PropertyColor
            {
                Caption = Format.Caption(nameof(this.SectionTint)),                
            };
            // Default section tint is fully opaque red, with components given as red, green, blue
            // and alpha from 0 to 1.
            prop_c.Value = new Color(1.0, 0.0, 0.0, 1.0);
            prop_c.Editable = true;
            this.AddFeature(prop_c, -1);
            this.SectionTintProperty = prop_c;

            PropertyReal prop_d;

            prop_d = new PropertyReal
            {
                Caption = Format.Caption(nameof(this.ShellOpacity)),
            };
            // The shell starts partly transparent at 0.3.
            prop_d.Value = 0.3;
            // Clamping keeps the opacity between 0 and 1 whatever value is assigned, so -0.2
            // becomes 0.
            prop_d.Coercion = (x) => Function.Clamp(x, 0, 1);
            this.AddFeature(prop_d, -1);
            this.ShellOpacityProperty = prop_d;

            PropertyLogical prop_f;

            prop_f = new PropertyLogical()
            {
                Caption = Format.Caption(nameof(this.PreserveShell))                
            };
            // The model shell is hidden by default.
            prop_f.Value = Logical.False;
            this.AddFeature(prop_f, -1);
            this.PreserveShellProperty = prop_f;

            prop_f = new PropertyLogical()
            {
                Caption = Format.Caption(nameof(this.ShowVolume))
            };
            // The clipping volume is shown by default.
            prop_f.Value = Logical.True;            
            this.AddFeature(prop_f, -1);
            this.ShowVolumeProperty = prop_f;

            PropertyEntity prop_l = new PropertyEntity();
            prop_l.Caption = Format.Caption(nameof(this.VolumeEntity));
            // No cutting body is set at construction, so the enclose commands do nothing until Box
            // or Cylinder has run.
            prop_l.Value = null;
            // The entity shown through this property is presented inside its parent's panel.
            prop_l.Presentation = EntityPresenter.Panel;
            this.AddFeature(prop_l, -1);
            this.VolumeEntityProperty = prop_l;

            Command command;

            // Each command's Action is bound to one of the private methods above, which run
            // against the project current at the time of invocation.
            command = new Ixbera.Base.Binding.Command
            {
                Caption = Format.Caption(nameof(this.EncloseModels)),
                Action = this.EncloseModels,
                Glyph = GlyphType.BoundsAdjust
            };
            this.AddFeature(command, -1);
            this.EncloseModelsCommand = command;

            command = new Ixbera.Base.Binding.Command
            {
                Caption = Format.Caption(nameof(this.EncloseLayout)),
                Action = this.EncloseLayout,
                Glyph = GlyphType.BoundsAdjust
            };
            this.AddFeature(command, -1);
            this.EncloseLayoutCommand = command;

            // Chooses or creates a clipping box as the cutting body.
            command = new Ixbera.Base.Binding.Command
            {
                Caption = Format.Caption(nameof(this.Box)),
                Action =this.Box,
                Glyph = GlyphType.EditorBounds
            };
            this.AddFeature(command, -1);
            this.BoxCommand = command;

            // Chooses or creates a clipping cylinder as the cutting body.
            command = new Ixbera.Base.Binding.Command
            {
                Caption = Format.Caption(nameof(this.Cylinder)),
                Action = this.Cylinder,
                Glyph = GlyphType.ModelingPrimitiveCylinder
            };
            this.AddFeature(command, -1);
            this.CylinderCommand = command;
        }
    }
}
