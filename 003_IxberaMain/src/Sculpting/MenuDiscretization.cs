/*
 * Provides a menu of discretization settings and an Update command that rebuilds the sculpting
 * grid from the current model layout. Update clears any existing sculpt data (raising Cleared
 * first), turns off automatic surface and modulus updates, initializes the grid from the mold
 * bounds and cell spacing, and replaces the surface and isosurface entities. It then starts a
 * parallel task that builds transformed face sets for the selected origins, samples them into the
 * sculpt fields, maps grid cells to the casting domain and initializes the sculpting procedure.
 * CurrentTask keeps a second task from starting while one exists, and Updated is raised once
 * UpdateDiscretization returns.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Design;

#endregion

namespace Ixbera.Main.Sculpting
{
    /// <summary>
    /// Acts both as a feature menu (settings and commands registered through AddFeature) and as an
    /// IMenuContext that supplies its caption and reacts to being shown or hidden.
    /// </summary>
    public sealed class MenuDiscretization : Menu ,IMenuContext
    {
        #region Fields

        /// <summary>
        /// Backing delegates for the explicit event accessors; they are invoked with ?. so having
        /// no subscribers is fine.
        /// </summary>
        private EventHandler _cleared;
        private EventHandler _updated;

        #endregion Fields

        #region Events

        /// <summary>
        /// Raised by Update only when sculpt data was already initialized, just before that data is
        /// cleared.
        /// </summary>
        public event EventHandler Cleared
        {
            add { _cleared += value; }
            remove { _cleared -= value; }
        }

        /// <summary>
        /// Raised at the end of Update, after UpdateDiscretization has returned.
        /// </summary>
        public event EventHandler Updated
        {
            add { _updated += value; }
            remove { _updated -= value; }
        }

        #endregion Events

        #region IMenuContext

        public string Caption
        {
            get { return "Discretization"; }
        }

        public string Description
        {
            get { return ""; }
        }

        #endregion IMenuContext

        #region Properties

        /// <summary>
        /// Backed by ElementsProperty, whose coercion clamps to 10..50,000,000 and whose step is
        /// 10.
        /// </summary>
        public ulong Elements
        {
            get { return ElementsProperty.Value; }
            set { ElementsProperty.Value = value; }
        }

        /// <summary>
        /// Passed to Sculpt.Initialize as the grid spacing; the property clamps it to 0.01..1000
        /// with two decimals.
        /// </summary>
        public double CellSpacing
        {
            get { return CellSpacingProperty.Value; }
            set { CellSpacingProperty.Value = value; }
        }

        public ulong ModulusBlockSize
        {
            get { return ModulusBlockSizeProperty.Value; }
            set { ModulusBlockSizeProperty.Value = value; }
        }

        public ulong SculptingBlockSize
        {
            get { return SculptingBlockSizeProperty.Value; }
            set { SculptingBlockSizeProperty.Value = value; }
        }

        /// <summary>
        /// Passed unchanged to SampleGeometry for every sampled origin; defaults to true.
        /// </summary>
        public bool IgnoreSuperimposingFaces
        {
            get { return IgnoreSuperimposingFacesProperty.Boolean; }
            set { IgnoreSuperimposingFacesProperty.Boolean = value; }
        }

        /// <summary>
        /// Both wall values are coerced to their absolute value, and CheckWallThickness rejects
        /// them unless both are above zero, so the default of zero fails that check.
        /// </summary>
        public double ThinnestWall
        {
            get { return ThinnestWallProperty.Value; }
            set { ThinnestWallProperty.Value = value; }
        }

        public double ThickestWall
        {
            get { return ThickestWallProperty.Value; }
            set { ThickestWallProperty.Value = value; }
        }

        /// <summary>
        /// Non-null while a discretization task exists; the task body resets it in a finally block,
        /// so a failed run also frees it for the next update.
        /// </summary>
        public ITask CurrentTask { get; private set; }
        public ICommandToggle MenuToggle { get; }
        public PropertyNatural ElementsProperty { get; }
        public PropertyReal CellSpacingProperty { get; }
        public PropertyNatural ModulusBlockSizeProperty { get; }
        public PropertyNatural SculptingBlockSizeProperty { get; }
        public PropertyLogical IgnoreSuperimposingFacesProperty { get; }
        public PropertyReal ThinnestWallProperty { get; }
        public PropertyReal ThickestWallProperty { get; }
        public Command FindOptimalBlockSizeCommand { get; }
        public Command AutoConfigureCommand { get; }
        public Command CheckupCommand { get; }
        public Command UpdateCommand { get; }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Clears every mesh block of the previous surface and detaches it, then creates a new
        /// surface and isosurface sized from the sculpt layout's inner grid bounds and block
        /// resolution. Update calls it right after Sculpt.Initialize.
        /// </summary>
        public void CreateComposites()
        {
            var surface = Project.Sculpting.Surface;
            if (surface != null)
            {
                for (var i = 0UL; i < surface.Mesh.BlockCount; i++)
                    surface.Mesh[i].Clear();
                surface.Parent = null;
            }

            var ssurface = new SculptingSurfaceEntity(Project.Sculpting, null, Project.Data.Sculpt.SculptLayout.GridInnerBounds, Project.Data.Sculpt.SculptLayout.GridBlockResolution);
            ssurface.Parent = Workspace.Surfaces;
            ssurface.Name = "Sculpting Surface";
            Project.Sculpting.Surface = ssurface;

            var iso = new SculptingIsosurfaceEntity(Project.Data.Sculpt.SculptLayout.GridInnerBounds, Project.Data.Sculpt.SculptLayout.GridBlockResolution);
            iso.Parent = Workspace.Surfaces;
            iso.Name = "Sculpting Isosurface";
            Project.Sculpting.Isosurface = iso;
        }

        private void UpdateDiscretization(bool showDialog = true)
        {
            if (CurrentTask == null)
            {
                // Progress shares are 0.1 for face building, 0.4 for sampling and 0.5 for the
                // procedure, summing to 1.0; the explicit 1.0 afterwards covers rounding. Result
                // is set to Success only if no step throws.
                CurrentTask = new ParallelTask(Format.Caption(nameof(UpdateDiscretization)), (ParallelFunction)(info =>
                                                                                                                 {
                                                                                                                     try
                                                                                                                     {
                                                                                                                         BuildMeshFaceTree(info, 0.1);
                                                                                                                         SampleGeometries(info, 0.4);
                                                                                                                         Project.Sculpting.InitializeProcedure(info, 0.5);
                                                                                                                         info.Progress = 1.0;
                                                                                                                         info.Result = TaskResult.Success;
                                                                                                                     }
                                                                                                                     finally
                                                                                                                     {
                                                                                                                         CurrentTask = null;
                                                                                                                     }
                                                                                                                 }));
                // Read into a local because the task body sets CurrentTask to null when it
                // finishes, which could happen before the dialog is created.
                var task = CurrentTask;
                task.Execute();

                // Update uses the default of true, so a progress dialog wraps the task.
                if (showDialog)
                {
                    var dtask = new DialogTask(task);
                    dtask.Open();
                }
            }
        }

        /// <summary>
        /// Selects origins whose instance has a model, is modified and belongs to the default
        /// casting domain, then rebuilds each instance's Faces from its mesh under the combined
        /// placement and data transform. With no matching origins, share/0 is a double infinity,
        /// but the loop never runs so progress stays unchanged.
        /// </summary>
        public void BuildMeshFaceTree(IParallelExecution info, double share)
        {
            // compute model mesh of model origins belonging to this casting domain
            var castingId = Project.Data.DefaultCastingDomain.Id;
            var mesh_origins = Project.Data.LayoutRoot.Filter<Origin>().Where(x => x.Instance != null && x.Instance.Model != null && x.Instance.Modified && x.Instance.Domain.Id == castingId).ToList();
            var step = share / mesh_origins.Count;
            mesh_origins.ForEach(origin =>
                                 {
                                     // Called once per origin before its faces are touched.
                                     info.CheckStatus();

                                     // clear faces    
                                     origin.Instance.Faces.Clear();

                                     // compute affine transformations
                                     var offset_matrix = Real4x4.AffineTransformation(origin.Scale, origin.Rotation, origin.Position);
                                     // The origin's placement and the instance's own transform are
                                     // multiplied in the order (offset, tformat), so swapping the
                                     // arguments changes the result.
                                     var tformat_matrix = Real4x4.AffineTransformation(origin.Instance.Data.Scale, origin.Instance.Data.Rotation, origin.Instance.Data.Translation);

                                     Application.Instance.ComputationModule.MeshPreprocessing(origin.Instance.Faces, origin.Instance.Data.Mesh, Function.ProductMatrix(offset_matrix, tformat_matrix));

                                     info.Progress += step;
                                 });
        }

        /// <summary>
        /// Uses the same origin filter as BuildMeshFaceTree, so it must run after it to sample the
        /// Faces that step produced. Each origin is written into the sculpt subdomain, distance,
        /// displacement and parity fields over the base layout range, tagged with the origin's id.
        /// </summary>
        public void SampleGeometries(IParallelExecution info, double share)
        {
            // compute model mesh of model origins belonging to this casting domain
            var castingId = Project.Data.DefaultCastingDomain.Id;
            var mesh_origins = Project.Data.LayoutRoot.Filter<Origin>().Where(x => x.Instance != null && x.Instance.Model != null && x.Instance.Modified && x.Instance.Domain.Id == castingId).ToList();
            var step = share / mesh_origins.Count;
            for (var i = 0; i < mesh_origins.Count; i++)
            {
                info.CheckStatus();
                var origin = mesh_origins[i];
                Application.Instance.ComputationModule.SampleGeometry(Project.Data.Sculpt.Subdomains, Project.Data.Sculpt.DistanceField, Project.Data.Sculpt.Displacement, Project.Data.Sculpt.ParityMap,
                                                                       origin.Instance.Faces, IgnoreSuperimposingFaces, Project.Data.Sculpt.BaseLayout.Range, origin.Id, 5UL);
                info.Progress += step;
            }

            // Runs after every origin is sampled, so Subdomains holds the final origin id for each
            // cell.
            CreateDomainMap();
        }

        /// <summary>
        /// Every value in the map equals the casting domain id, because the filter only admits
        /// origins of that domain. Cells whose subdomain id matches one of these origins get that
        /// domain; all other cells keep their previous Domains entry. Dictionary.Add throws if two
        /// selected origins share an id.
        /// </summary>
        private void CreateDomainMap()
        {
            var entityToDomain = new Dictionary<UniqueId, UniqueId>();
            var castingId = Project.Data.DefaultCastingDomain.Id;
            Project.Data.LayoutRoot.Filter<Origin>()
                   .Where(x => x.Instance != null && x.Instance.Model != null && x.Instance.Modified && x.Instance.Domain.Id == castingId)
                   .ToList()
                   .ForEach(origin =>
                            {
                                entityToDomain.Add(origin.Id, origin.Instance.Domain.Id);
                            });

            foreach (var position in Project.Data.Sculpt.BaseLayout.Range)
            {
                var entityID = Project.Data.Sculpt.Subdomains[position];
                if (entityToDomain.TryGetValue(entityID, out var castingID))
                    Project.Data.Sculpt.Domains[position] = castingID;
            }
        }

        /// <summary>
        /// Order matters: data is cleared before reinitializing, Initialize precedes
        /// CreateComposites, and composites exist before the task fills the fields.
        /// </summary>
        private void Update()
        {
            if (Project.Data.Sculpt.Initialized)
            {
                _cleared?.Invoke(this, EventArgs.Empty);
                Project.Data.Sculpt.Clear();
            }

            // Both flags are turned off before rebuilding and are not restored in this method.
            Project.Sculpting.AutoUpdateSurface = false;
            Project.Sculpting.AutoUpdateModulus = false;

            Project.Data.Sculpt.Initialize(Project.Data.Globals.MoldBounds, CellSpacing);
            CreateComposites();
            UpdateDiscretization();
            // Forces a collection after the previous grid and surface data have been released.
            GC.Collect();

            _updated?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Each check returns true when its value is valid; otherwise it opens a failure dialog and
        /// returns false.
        /// </summary>
        private bool CheckWorldBounds()
        {
            // Accepted only when the mold bounds report IsPositive.
            if (Project.Data.Globals.MoldBounds.IsPositive)
                return true;

            var dialog = new DialogFailure("The specified bounding box is invalid.");
            dialog.Open();
            return false;
        }

        private bool CheckElementCount()
        {
            if (Elements > 0)
                return true;

            var dialog = new DialogFailure("The specified element count is invalid.");
            dialog.Open();
            return false;
        }

        private bool CheckModulusBlockSize()
        {
            if (ModulusBlockSize > 0)
                return true;

            var dialog = new DialogFailure("The specified modulus block size is invalid.");
            dialog.Open();
            return false;
        }

        private bool CheckWallThickness()
        {
            if (ThinnestWall > 0 && ThickestWall > 0)
                return true;

            var dialog = new DialogFailure("The specified values for the thinnest/thickest walls of your model are invalid.");
            dialog.Open();
            return false;
        }

        /// <summary>
        /// Turns off the graticule projection on the primary view; called when the menu is hidden.
        /// </summary>
        private void DisableGraticule()
        {
            Application.Instance.UserInterface.PrimaryView.Graticule.EnableProjection = Logical.False;
        }

        /// <inheritdoc />
        public void OnShowMenu()
        {
            // Switches the primary view to model mode whenever the menu is shown.
            Application.Instance.UserInterface.PrimaryView.Mode = ViewMode.Model;
        }

        /// <inheritdoc />
        public void OnHideMenu()
        {
            DisableGraticule();
        }

        /// <summary>
        /// The toggle opens this menu's dialog; each property is created with its default and
        /// coercion and registered through AddFeature in the order shown.
        /// </summary>
        public MenuDiscretization(Project project) : base(project)
        {
            var toggle = new CommandToggle()
                         {
                             Caption = Caption,
                             Glyph = GlyphType.EditorDiscretization,
                             Action = (CommandAction)(() => { Application.Instance.UserInterface.ShowMenuDialog(this); })
                         };
            MenuToggle = toggle;
            AddFeature(toggle);

            // Defaults to 500,000 cells; increment and decrement move by 10 before the clamp to
            // 10..50,000,000 is applied.
            base.AddFeature(ElementsProperty = new PropertyNatural
                                               {
                                                   Caption = "Elements",
                                                   Value = 500000,
                                                   Unit = "cells",
                                                   Increment = (n => n + 10),
                                                   Decrement = (n => n - 10),
                                                   Coercion = (n => Function.Clamp(n, 10UL, 50000000UL))
                                               });

            base.AddFeature(CellSpacingProperty = new PropertyReal
                                                  {
                                                      Caption = nameof(CellSpacing), Precision = 2, Unit = "mm", Coercion = (x => Function.Clamp(x, 0.01, 1000.0)), Value = 1.0
                                                  });

            // Both block sizes are clamped to 2..64 voxels, with defaults of 8 for modulus and 24
            // for sculpting.
            base.AddFeature(ModulusBlockSizeProperty = new PropertyNatural { Caption = nameof(ModulusBlockSize), Unit = "voxel", Value = 8, Coercion = (n => Function.Clamp(n, 2UL, 64UL)) });
            base.AddFeature(SculptingBlockSizeProperty = new PropertyNatural { Caption = nameof(SculptingBlockSize), Unit = "voxel", Value = 24, Coercion = (n => Function.Clamp(n, 2UL, 64UL)) });

            base.AddFeature(IgnoreSuperimposingFacesProperty = new PropertyLogical { Caption = Format.Caption(nameof(IgnoreSuperimposingFaces)), Value = Logical.True });
            base.AddFeature(ThinnestWallProperty = new PropertyReal { Caption = nameof(ThinnestWall), Unit = "Units", Coercion = (x => Function.Abs(x)) });
            base.AddFeature(ThickestWallProperty = new PropertyReal { Caption = nameof(ThickestWall), Unit = "Units", Coercion = (x => Function.Abs(x)) });

            // The Update command runs Update directly, with no validation beforehand.
            base.AddFeature(UpdateCommand = new Command { Caption = "Update", Action = Update, Glyph = GlyphType.ItemUpdate });
        }

        #endregion Methods
    }
}
