/*
 * Drives voxel sculpting of the project's sculpt data, which is a domain-id field (Domains) and a
 * distance field (DistanceField) on one grid. Brush strokes go through a kernel toolbox. Stencil
 * merge, stencil subtract and offset run as parallel tasks. Each edit pushes a delta onto a
 * bounded undo list, and Undo and Redo move deltas between that list and a redo list. A background
 * task polls every 20 ms, turns the accumulated DirtyRange into block flags and re-extracts those
 * blocks' surface meshes. The SyncSurface monitor guards the fields, both delta lists and
 * DirtyRange. InitializeProcedure or InitializeFromSavedProject must run before strokes, because
 * only they create the toolbox and its working fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;
using Ixbera.Main.Cascade;
using Ixbera.Main.Data;
using Ixbera.Main.Design;


namespace Ixbera.Main.Sculpting
{
    /// <summary>
    /// Acts as menu, context and toolbar menu in one. Every user-facing setting is a property
    /// feature, and the typed C# properties below read and write those features through casts.
    /// </summary>
    public sealed class MenuSculpting : Menu, IMenuContext, IToolBarMenu
    {
        #region Constructor

        /// <summary>
        /// Registers each property and command as a feature before subscribing handlers, because
        /// the handlers are attached to the same property objects. Radius and strength coercions
        /// call MaxToolRadius and MaxToolStrength on every set. Their limits therefore follow the
        /// current grid: with no regular incremental field both limits are 1.0, and with a 0.2 cell
        /// width the radius limit is 2.0 and one increment step is 2.0 / 25 = 0.08.
        /// </summary>
        public MenuSculpting(Project project) : base(project)
        {
            // Add features.
            AddFeature(Tools = new SculptingTools(this));

            // Menu toggle.
            var toggle = new CommandToggle()
            {
                Caption = Caption,
                Description = Description,
                Glyph = GlyphType.EditorSculpting,
                Action = () => Application.Instance.UserInterface.ShowMenuDialog(this),
                Requirements = 4
            };
            // The toggle's action opens this menu's own dialog through the user interface.
            AddFeature(MenuToggle = toggle);

            // Operation selector.
            var mode = new PropertyEnumeration()
            {
                Caption = Format.Caption(nameof(ToolOperation)),
                Type = typeof(SculptingBrushOperation),
                Value = (ulong)SculptingBrushOperation.Inflate
            };
            // The enumeration property stores the operation as a ulong, and ToolOperation casts it
            // back to SculptingBrushOperation.
            AddFeature(ToolOperationProperty = mode);

            // Geometry selector.
            var id = new PropertyUniqueId()
            {
                Caption = Format.Caption(nameof(ToolId)),
                Value = UniqueId.Nil
            };
            // Starts as Nil. InitAllTheFooStuffWithMagic later sets it to the default casting
            // domain id, which brush calls and stencil sampling write into the cells they claim.
            AddFeature(ToolIdProperty = id);

            // Tool radius.
            var radius = new PropertyReal()
            {
                Caption = Format.Caption(nameof(ToolRadius)),
                Value = 0.5,
                Coercion = x => Function.Clamp(x, 0.0, MaxToolRadius),
                Increment = x => x + MaxToolRadius / 25.0,
                Decrement = x => x - MaxToolRadius / 25.0
            };
            // The clamp range is [0, MaxToolRadius] at the moment of the set, so values kept from
            // a larger grid can end up outside the current limit until they are set again.
            AddFeature(ToolRadiusProperty = radius);

            // Tool strength.
            var strength = new PropertyReal()
            {
                Caption = Format.Caption(nameof(ToolStrength)),
                Value = 0.5,
                Coercion = x => Function.Clamp(x, 0.0, MaxToolStrength),
                Increment = x => x + MaxToolStrength / 25.0,
                Decrement = x => x - MaxToolStrength / 25.0
            };
            // Same scheme as the radius, with MaxToolStrength as the bound and one twenty-fifth of
            // it as the step.
            AddFeature(ToolStrengthProperty = strength);

            // Stencil entity.
            var stencil = new PropertyEntity()
            {
                Caption = Format.Caption(nameof(Stencil)),
                Editable = false
            };
            // Not editable in the property grid. HandleStencilChanged reparents whatever entity is
            // assigned through the Stencil property.
            AddFeature(StencilProperty = stencil);

            // Toggle automatic surface update.
            var sculpt = new PropertyLogical()
            {
                Caption = Format.Caption(nameof(AutoUpdateSurface)),
                Value = Logical.True
            };
            // Read by the background loop in UpdateSurfaceProcedure. While it is false, no blocks
            // are re-extracted and DirtyRange keeps growing.
            AddFeature(AutoUpdateSurfaceProperty = sculpt);

            // Toggle automatic modulus update.
            var modu = new PropertyLogical()
            {
                Caption = Format.Caption(nameof(AutoUpdateModulus)),
                Value = Logical.True
            };
            // Toggled together with AutoUpdateSurface by the initialization and stencil
            // procedures.
            AddFeature(AutoUpdateModulusProperty = modu);

            // Undo-stack depth.
            var depth = new PropertyNatural()
            {
                Caption = Format.Caption(nameof(UndoStackDepth)),
                Value = 32
            };
            // Bounds the undo list. Each push site first removes the oldest entries until Count is
            // below this depth, so after the push Count is at most the depth.
            AddFeature(UndoStackDepthProperty = depth);

            // Switch to multi-viewports.
            var stack = new Command()
            {
                Caption = Format.Caption(nameof(ShowMultiView)),
                Glyph = GlyphType.EditorMultiScreen,
                Action = ShowMultiView
            };
            // Opens the triple viewport layout and colours two of its views; see ShowMultiView.
            AddFeature(ShowMultiViewCommand = stack);

            // Export to file.
            var exFile = new Command()
            {
                Caption = Format.Caption(nameof(ExportToFile)),
                Glyph = GlyphType.DesignEditorExport,
                Action = ExportToFile
            };
            AddFeature(ExportToFileCommand = exFile);

            // Export to model.
            var exModel = new Command()
            {
                Caption = Format.Caption(nameof(ExportToModel)),
                Glyph = GlyphType.DesignEditorExport,
                Action = ExportToModel
            };
            AddFeature(ExportToModelCommand = exModel);

            // Event handler for changed stencil.
            StencilProperty.ValueChanged += HandleStencilChanged;

            // Event handler for changed tool.
            ToolOperationProperty.ValueChanged += HandleToolChanged;

            // Event handler for changing radius.
            ToolRadiusProperty.ValueChanged += HandleToolRadiusChanged;

            // Event handler for changing strength.
            ToolStrengthProperty.ValueChanged += HandleToolStrengthChanged;

            // Update the isosurface when the user changes the threshold.
            this.IsosurfaceConfig.ValueProperty.ValueChanged += HandleThresholdChanged;

            // Event handler for changing undo-stack-depth property.
            UndoStackDepthProperty.ValueChanged += HandleUndoStackDepthChanged;

            // Process disposal before the main process shuts down.
            Application.Instance.OnShutdown += HandleApplicationShutdown;
        }

        #endregion


        #region Properties

        /// <summary>
        /// Raised from MarkModifiedBlocks, which runs on the background update task's thread,
        /// whenever a non-empty DirtyRange is consumed.
        /// </summary>
        public event EventHandler Modified;

        public string Caption => "Sculpting";

        public string Description => "Control panel for the sculpting toolkit.";

        public SculptingTools Tools { get; }

        /// <summary>
        /// Casts between the enum and the ulong stored in the enumeration property.
        /// </summary>
        public SculptingBrushOperation ToolOperation { get => (SculptingBrushOperation)((IProperty<ulong>)this.ToolOperationProperty).Value; set => ((IProperty<ulong>)this.ToolOperationProperty).Value = (ulong)value; }

        public UniqueId ToolId { get => ((IProperty<UniqueId>)this.ToolIdProperty).Value; set => ((IProperty<UniqueId>)this.ToolIdProperty).Value = value; }

        public double ToolRadius { get => ((IProperty<double>)this.ToolRadiusProperty).Value; set => ((IProperty<double>)this.ToolRadiusProperty).Value = value; }

        /// <summary>
        /// Ten cell widths along X when the incremental field is regular, otherwise 1.0. With a 0.1
        /// cell width this gives 1.0. ContinueStroke also uses it as the largest cursor jump that
        /// still continues a stroke.
        /// </summary>
        public double MaxToolRadius => this.IncrementalProximity is IRegularField regular ? 10.0 * regular.CellSize.X1 : 1.0;

        public double ToolStrength { get => ((IProperty<double>)this.ToolStrengthProperty).Value; set => ((IProperty<double>)this.ToolStrengthProperty).Value = value; }

        public bool AutoUpdateSurface { get => this.AutoUpdateSurfaceProperty.Boolean; set => this.AutoUpdateSurfaceProperty.Boolean = value; }

        public bool AutoUpdateModulus { get => this.AutoUpdateModulusProperty.Boolean; set => this.AutoUpdateModulusProperty.Boolean = value; }

        public ulong UndoStackDepth { get => ((IProperty<ulong>)this.UndoStackDepthProperty).Value; set => ((IProperty<ulong>)this.UndoStackDepthProperty).Value = value; }

        /// <summary>
        /// Half a cell width along X on a regular grid; for a 0.1 cell width the strength limit is
        /// 0.05.
        /// </summary>
        public double MaxToolStrength => this.IncrementalProximity is IRegularField regular ? 0.5 * regular.CellSize.X1 : 1.0;

        /// <summary>
        /// Created in InitAllTheFooStuffWithMagic and bound to the project's Domains and
        /// DistanceField plus the two sparse incremental fields below.
        /// </summary>
        private ISculptingToolbox Toolbox { get; set; }

        /// <summary>
        /// Dense scratch copy of the grid that holds the voxelized stencil domain ids before the
        /// boolean operation.
        /// </summary>
        private IDenseDataField<UniqueId> StencilIncidence { get; set; }

        /// <summary>
        /// Dense scratch distances for the stencil, filled by SampleStencilGeometry and refined by
        /// SampleStencilProximity.
        /// </summary>
        private IDenseScalarField<double> StencilProximity { get; set; }

        /// <summary>
        /// Sparse field passed to the toolbox alongside IncrementalProximity.
        /// </summary>
        private ISparseDataField<UniqueId> IncrementalIncidence { get; set; }

        /// <summary>
        /// Its ContentRange is unioned into DirtyRange after every brush sample. It also decides
        /// MaxToolRadius and MaxToolStrength, which fall back to 1.0 while it is null or not
        /// regular.
        /// </summary>
        private ISparseScalarField<double> IncrementalProximity { get; set; }

        /// <summary>
        /// Union of grid cell ranges changed since the last refresh. Strokes, undo, redo and the
        /// stencil paths write it under SyncSurface, and MarkModifiedBlocks consumes it and resets
        /// it to Empty.
        /// </summary>
        public RegularRange DirtyRange { get; private set; }

        /// <summary>
        /// Non-null while a stencil merge or subtraction is pending or running, which makes
        /// MergeStencil and SubtractStencil ignore further calls. The stencil procedures clear it
        /// in their finally blocks, and InitializeProcedure clears it on success.
        /// </summary>
        public ITask MainTask { get; private set; }

        /// <summary>
        /// Assigned only in InitAllTheFooStuffWithMagic, so ApplyOffsetRoutine treats its presence
        /// as proof that the sculpt was initialized.
        /// </summary>
        public ITask UpdateSurfaceTask { get; private set; }

        /// <summary>
        /// Cancelled on application shutdown together with the other tasks.
        /// </summary>
        public ITask UpdateModulusTask { get; private set; }

        /// <summary>
        /// Holds one mesh per sculpt block, indexed by block position. UpdateSurface rewrites these
        /// meshes and the export paths merge them.
        /// </summary>
        public SculptingSurfaceEntity Surface { get; set; }

        public SculptingIsosurfaceEntity Isosurface { get; set; }

        public StencilEntity Stencil { get => ((IProperty<IEntity>)this.StencilProperty).Value as StencilEntity; set => ((IProperty<IEntity>)this.StencilProperty).Value = value; }

        public IsosurfaceConfig IsosurfaceConfig { get; } = new IsosurfaceConfig();

        /// <summary>
        /// Public lock taken by every path that reads or writes the sculpt fields, the delta lists
        /// or DirtyRange.
        /// </summary>
        public object SyncSurface { get; } = new object();

        private object SyncModulus { get; } = new object();

        /// <summary>
        /// True between BeginStroke and EndStroke. While it is set, ContinueStroke applies samples
        /// and Undo and Redo do nothing.
        /// </summary>
        private bool Stroke { get; set; }

        /// <summary>
        /// Cursor position of the last accepted sample, used for the jump-distance check.
        /// </summary>
        private Real3 LastCursorPosition { get; set; }

        /// <summary>
        /// Captured once in BeginStroke. Flatten uses this point and PlaneNormal as its reference
        /// plane for the whole stroke.
        /// </summary>
        private Real3 PlanePosition { get; set; }

        private Real3 PlaneNormal { get; set; }

        /// <summary>
        /// The last node is the most recent edit. New edits always clear RedoDeltas first, so a
        /// redo cannot replay over a changed state.
        /// </summary>
        private LinkedList<DeltaEntity> UndoDeltas { get; } = new LinkedList<DeltaEntity>();

        private LinkedList<DeltaEntity> RedoDeltas { get; } = new LinkedList<DeltaEntity>();


        public ICommandToggle MenuToggle { get; }

        public IPropertyEnumeration ToolOperationProperty { get; }

        public IPropertyUniqueId ToolIdProperty { get; }

        public IPropertyEntity StencilProperty { get; }

        public IPropertyReal ToolRadiusProperty { get; }

        public IPropertyReal ToolStrengthProperty { get; }

        public IPropertyLogical AutoUpdateSurfaceProperty { get; }

        public IPropertyLogical AutoUpdateModulusProperty { get; }

        public IPropertyNatural UndoStackDepthProperty { get; }

        public ICommand ShowMultiViewCommand { get; }

        public ICommand ExportToFileCommand { get; }

        public ICommand ExportToModelCommand { get; }

        #endregion


        #region Api

        /// <summary>
        /// Fire-and-forget entry point. The coroutine checks initialization, asks for the offset
        /// and then runs ApplyOffsetProcedure as a parallel task.
        /// </summary>
        public void ApplyOffset() => Coroutine.Run(this.ApplyOffsetRoutine, nameof(ApplyOffsetRoutine));

        /// <summary>
        /// Restores the live sculpt from saved data without resampling geometry, unlike
        /// InitializeProcedure. It marks every block and then creates the fields and starts the
        /// background task. While this lock is held, the background loop's TryEnter fails, so its
        /// first successful pass re-extracts all blocks from the saved distance field.
        /// </summary>
        public void InitializeFromSavedProject()
        {
            // A project whose sculpt was never initialized keeps no fields, so there is nothing to
            // rebuild.
            if (!this.Project.Data.Sculpt.Initialized) return;

            Monitor.Enter(this.SyncSurface);

            try
            {
                AutoUpdateSurface = true;
                AutoUpdateModulus = false;

                this.Project.LegacyDiscretization.CreateComposites();

                MarkAllBlocks();
                InitAllTheFooStuffWithMagic();
            }
            finally { Monitor.Exit(this.SyncSurface); }
        }

        /// <summary>
        /// Copies the current per-block surface meshes into the caller's mesh with
        /// MeshHelper.Merge.
        /// </summary>
        public void ExtractSurface(IRenderMesh mesh)
        {
            MeshHelper.Merge(this.Surface.Mesh.Blocks, mesh);
        }

        /// <summary>
        /// An empty or cancelled file dialog ends the export. Otherwise the file routine runs as a
        /// coroutine shown in a progress dialog.
        /// </summary>
        public void ExportToFile()
        {
            var filepath = Application.Instance.UserInterface.OpenExportFileDialog();
            if (string.IsNullOrEmpty(filepath)) return;

            // The lambda captures filepath, so the routine writes to the path chosen here.
            var dialog = new DialogTask(Coroutine.Run(ex => ExportToFileRoutine(ex, filepath), nameof(ExportToFileRoutine)));
            dialog.Open();
        }

        public void ExportToModel()
        {
            // Runs the model export as a coroutine and shows its progress in a task dialog.
            var dialog = new DialogTask(Coroutine.Run(this.ExportToModelRoutine, nameof(this.ExportToModelRoutine)));
            dialog.Open();
        }

        /// <summary>
        /// Blocks until any background pass or stencil procedure releases the lock, so a stroke
        /// never starts in the middle of a surface rebuild. A new DeltaBrush over the base layout
        /// is pushed, and its original and modified fields are handed to the toolbox. Undo and Redo
        /// later apply exactly these four fields back to Domains and DistanceField.
        /// </summary>
        public void BeginStroke(Real3 position, Real3 normal)
        {
            Monitor.Enter(this.SyncSurface);

            try
            {
                this.Stroke = true;
                this.LastCursorPosition = position;
                this.PlanePosition = position;
                this.PlaneNormal = normal;
                // Any new edit discards the redo history.
                this.RedoDeltas.Clear();

                while (UndoDeltas.Count >= (int)UndoStackDepth) UndoDeltas.RemoveFirst();

                // The operation name becomes the delta name, for example Inflate.
                var delta = new DeltaBrush(this.Project.Data.Sculpt.BaseLayout) { Name = ToolOperation.ToString() };
                
                this.UndoDeltas.AddLast(delta);

                // Must follow the push, since the toolbox then works on the fields of the delta
                // now on top of the undo list.
                this.Toolbox.SetFields(delta.OriginalIncidence, delta.OriginalProximity, delta.ModifiedIncidence, delta.ModifiedProximity);
            }
            finally { Monitor.Exit(this.SyncSurface); }
        }

        /// <summary>
        /// Takes no lock and only clears the flag. The brush delta stays on the undo list and the
        /// next ContinueStroke returns early.
        /// </summary>
        public void EndStroke()
        {
            this.Stroke = false;
        }

        /// <summary>
        /// Applies one brush sample. With MaxToolRadius 1.0, a last position of (0,0,0) and a new
        /// one of (1.2,0,0), the distance 1.2 exceeds the limit, so the stroke ends and this sample
        /// is not applied. The last position is updated before the lock attempt, so a sample
        /// skipped for a busy lock still counts as the base for the next jump check.
        /// </summary>
        public void ContinueStroke(Real3 position, Real3 normal)
        {
            // Make sure there's actually a stroke underway.
            if (!this.Stroke) return;

            // Make sure the position isn't too far away.
            if (Function.Distance(this.LastCursorPosition, position) > this.MaxToolRadius)
            {
                EndStroke();
                return;
            }

            // Cache last position.
            this.LastCursorPosition = position;

            // TryEnter drops the sample instead of stalling the input thread while the background
            // pass or a stencil procedure holds the lock.
            if (Monitor.TryEnter(this.SyncSurface))
            {
                try
                {
                    if (ToolOperation == SculptingBrushOperation.Inflate)
                    {
                        this.Toolbox.Inflate(position, normal, ToolRadius, ToolStrength, ToolId);
                    }

                    else if (ToolOperation == SculptingBrushOperation.Deflate)
                    {
                        this.Toolbox.Deflate(position, normal, ToolRadius, ToolStrength, ToolId);
                    }

                    else if (ToolOperation == SculptingBrushOperation.Smoothen)
                    {
                        this.Toolbox.Smoothen(position, normal, ToolRadius, ToolStrength, ToolId);
                    }

                    else if (ToolOperation == SculptingBrushOperation.Flatten)
                    {
                        // Flatten is the only operation that also receives the plane captured at
                        // the start of the stroke.
                        this.Toolbox.Flatten(this.PlanePosition, this.PlaneNormal, position, normal, ToolRadius, ToolStrength, ToolId);
                    }

                    // Runs for every operation, including None, and lets the background loop
                    // re-extract every block the incremental field covers.
                    this.DirtyRange |= this.IncrementalProximity.ContentRange;
                }
                finally { Monitor.Exit(this.SyncSurface); }
            }
        }

        /// <summary>
        /// Requires a stencil and no pending MainTask. MainTask is assigned before Execute, so a
        /// second call made while the first task runs returns at the guard below.
        /// </summary>
        public void MergeStencil()
        {
            // Make sure all necessary components are present.
            if (this.Stencil is null) return;
            // Ignores the request while a previous merge or subtraction has not yet cleared
            // MainTask in its finally block.
            if (this.MainTask != null) return;

            // Invalidate all current redo options.
            this.RedoDeltas.Clear();

            // Create and run main task.
            this.MainTask = new ParallelTask(Format.Caption(nameof(MergeStencilProcedure)), MergeStencilProcedure);
            
            // Kick off procedure.
            this.MainTask.Execute();

            // Launch dialog.
            var dialog = new DialogTask(this.MainTask);
            // The dialog only shows progress, and the procedure itself resets MainTask when it
            // ends.
            dialog.Open();
        }

        /// <summary>
        /// Same flow as MergeStencil, but the task runs SubtractStencilProcedure, which removes the
        /// stencil volume instead of adding it.
        /// </summary>
        public void SubtractStencil()
        {
            // Make sure all necessary components are present.
            if (this.Stencil is null) return;
            if (this.MainTask != null) return;

            // Invalidate all current redo options.
            this.RedoDeltas.Clear();

            // Create and run main task.
            this.MainTask = new ParallelTask(Format.Caption(nameof(SubtractStencilProcedure)), SubtractStencilProcedure);

            // Kick off procedure.
            this.MainTask.Execute();

            // Launch dialog.
            var dialog = new DialogTask(this.MainTask);
            dialog.Open();
        }

        /// <summary>
        /// Switches to the triple viewport layout. It then colours the secondary projection view
        /// and the tertiary isosurface view by the sculpt's DiffusiveModulus, with the colour scale
        /// spanning that field's current minimum and maximum.
        /// </summary>
        [SuppressMessage("Style", "IDE1006:Naming Styles", Justification = "Special convention for view stuff.")]
        public void ShowMultiView()
        {
            // The null-conditional makes this a no-op when the triple-viewport command has no
            // action.
            Application.Instance.ProjectManager.CurrentData.ViewDialog.PresentationMenu.ShowTripleViewportCommand.Action?.Invoke();

            // Get data field used for color mapping in auxiliary views.
            var field = this.Project.Data.Sculpt.DiffusiveModulus;

            // Configure the secondary view.
            var B1 = Application.Instance.UserInterface.SecondaryView;
            // Secondary view shows the composite projection.
            B1.Mode = ViewMode.CompositeProjection;
            B1.Mapping.DataSource = null;
            B1.Mapping.DataSource = field;
            B1.Mapping.Enabled = Logical.True;
            B1.Mapping.DataSource = field;
            B1.Mapping.MinValue = field.MinValue;
            B1.Mapping.MaxValue = field.MaxValue;
            B1.Mapping.InterpolateData = Logical.True;
            B1.Mapping.InterpolateColor = Logical.True;

            // Configure the tertiary view.
            var B2 = Application.Instance.UserInterface.TertiaryView;
            // Tertiary view shows the composite isosurface, with the same colour mapping as the
            // secondary view.
            B2.Mode = ViewMode.CompositeIsosurface;
            B2.Mapping.DataSource = null;
            B2.Mapping.DataSource = field;
            B2.Mapping.Enabled = Logical.True;
            B2.Mapping.DataSource = field;
            B2.Mapping.MinValue = field.MinValue;
            B2.Mapping.MaxValue = field.MaxValue;
            B2.Mapping.InterpolateData = Logical.True;
            B2.Mapping.InterpolateColor = Logical.True;
        }

        /// <summary>
        /// Blocks for the lock, then does nothing while a stroke is active or the list is empty.
        /// The newest delta moves to the redo list and its original values are written back to
        /// Domains and DistanceField according to its type. The touched range is added to
        /// DirtyRange so the background loop rebuilds those blocks.
        /// </summary>
        public void Undo()
        {
            Monitor.Enter(this.SyncSurface);

            try
            {
                if (!this.Stroke && UndoDeltas.Count > 0)
                {
                    var delta = this.UndoDeltas.Last.Value;
                    this.UndoDeltas.RemoveLast();
                    this.RedoDeltas.AddLast(delta);

                    if (delta is DeltaBrush brush)
                    {
                        brush.OriginalIncidence.ApplyTo(this.Project.Data.Sculpt.Domains);
                        brush.OriginalProximity.ApplyTo(this.Project.Data.Sculpt.DistanceField);

                        this.DirtyRange |= brush.OriginalProximity.ContentRange;
                    }

                    else if (delta is DeltaStencil stencil)
                    {
                        // Stencil deltas store only their own box, indexed locally. With Offset
                        // (10,4,0) the grid cell (12,5,3) maps to j = (2,1,3).
                        foreach (var i in stencil.Range)
                        {
                            var j = i - stencil.Offset;
                            this.Project.Data.Sculpt.Domains[i] = stencil.OriginalIncidence[j];
                            this.Project.Data.Sculpt.DistanceField[i] = stencil.OriginalProximity[j];
                            this.DirtyRange |= stencil.Range;
                        }
                    }

                    else if (delta is DeltaOffset offset)
                    {
                        // Offset deltas cover the whole grid, so global indices are used directly
                        // with no shift.
                        foreach (var i in offset.Range)
                        {
                            this.Project.Data.Sculpt.Domains[i] = offset.OriginalIncidence[i];
                            this.Project.Data.Sculpt.DistanceField[i] = offset.OriginalProximity[i];
                            this.DirtyRange |= offset.Range;
                        }
                    }
                }
            }
            
            finally { Monitor.Exit(this.SyncSurface); }
        }

        /// <summary>
        /// Mirror of Undo: it moves the newest redo delta back onto the undo list and writes its
        /// modified values.
        /// </summary>
        public void Redo()
        {
            Monitor.Enter(this.SyncSurface);
            
            try
            {
                if (!this.Stroke && RedoDeltas.Count > 0)
                {
                    var delta = this.RedoDeltas.Last.Value;
                    this.RedoDeltas.RemoveLast();
                    this.UndoDeltas.AddLast(delta);

                    if (delta is DeltaBrush brush)
                    {
                        brush.ModifiedIncidence.ApplyTo(this.Project.Data.Sculpt.Domains);
                        brush.ModifiedProximity.ApplyTo(this.Project.Data.Sculpt.DistanceField);

                        this.DirtyRange |= brush.ModifiedProximity.ContentRange;
                    }

                    else if (delta is DeltaStencil stencil)
                    {
                        // Same local indexing as in Undo, with j = i - Offset.
                        foreach (var i in stencil.Range)
                        {
                            var j = i - stencil.Offset;
                            this.Project.Data.Sculpt.Domains[i] = stencil.ModifiedIncidence[j];
                            this.Project.Data.Sculpt.DistanceField[i] = stencil.ModifiedProximity[j];
                            this.DirtyRange |= stencil.Range;
                        }
                    }

                    else if (delta is DeltaOffset offset)
                    {
                        foreach (var i in offset.Range)
                        {
                            this.Project.Data.Sculpt.Domains[i] = offset.ModifiedIncidence[i];
                            this.Project.Data.Sculpt.DistanceField[i] = offset.ModifiedProximity[i];
                            this.DirtyRange |= offset.Range;
                        }
                    }
                }
            }

            finally { Monitor.Exit(this.SyncSurface); }
        }

        #endregion


        #region Processes

        /// <summary>
        /// Full initialization run as part of a larger task. Creating the fields first also starts
        /// the background loop, which keeps failing TryEnter until this lock is released. The share
        /// is split as 45 % proximity sampling and 5 % surface extraction, and Progress is then set
        /// to share itself. With share 0.5 the steps add 0.225 and 0.025, and Progress ends at 0.5.
        /// Any exception only sets Failure.
        /// </summary>
        public void InitializeProcedure(IParallelExecution info, double share)
        {
            Monitor.Enter(this.SyncSurface);

            try
            {
                InitAllTheFooStuffWithMagic();
                // Marking every block makes both the sampling and the extraction below cover the
                // whole layout. UpdateSurface clears the flags again once it has extracted each
                // block.
                MarkAllBlocks();

                SampleProximity(info, 0.45 * share);
                UpdateSurface(info, 0.05 * share);

                this.AutoUpdateSurface = true;
                this.AutoUpdateModulus = false;

                this.MainTask = null;
                info.Progress = share;
                info.Result = TaskResult.Success;
            }
            
            catch (Exception)
            {
                info.Result = TaskResult.Failure;
            }
            
            finally { Monitor.Exit(this.SyncSurface); }
        }

        /// <summary>
        /// Background loop with no exit condition of its own; each iteration ends with
        /// info.CheckStatus(). It wakes every 20 ms and, if updates are on and the lock is free,
        /// turns DirtyRange into block flags and re-extracts those blocks. A busy lock simply skips
        /// that pass.
        /// </summary>
        private void UpdateSurfaceProcedure(IParallelExecution info)
        {
            while (true)
            {
                Thread.Sleep(20);

                if (this.AutoUpdateSurface)
                {
                    if (Monitor.TryEnter(this.SyncSurface))
                    {
                        try
                        {
                            MarkModifiedBlocks();

                            UpdateSurface(info, 1.0);
                        }
                        finally { Monitor.Exit(this.SyncSurface); }
                    }
                }

                info.CheckStatus();
            }
        }

        /// <summary>
        /// Holds the lock for the whole merge, so strokes, undo and background passes wait or skip
        /// until it ends. The progress shares 0.35 for geometry sampling and 0.6 for proximity
        /// sampling fill most of the bar, and Progress is set to 1.0 at the end. Any exception
        /// hands over to RollBackStencilProcedure.
        /// </summary>
        private void MergeStencilProcedure(IParallelExecution info)
        {
            Monitor.Enter(this.SyncSurface);

            var delta = default(DeltaStencil);

            // Order matters. MarkStencilBlocks widens DirtyRange before CreateStencilDelta
            // snapshots it, the scratch fields are cleared before sampling, and FinishStencilDelta
            // runs after propagation, so the modified snapshot over the same DirtyRange holds the
            // final values.
            try
            {
                // Turn off surface updates.
                AutoUpdateSurface = false;
                AutoUpdateModulus = false;

                // Prepare relevant domain partitions.
                MarkStencilBlocks();

                // Create histrogram delta.
                CreateStencilDelta();

                // Set only after the push, so the catch block can tell a failure before it from one
                // after it.
                delta = this.UndoDeltas.Last() as DeltaStencil;

                // Clear temporary fields.
                ClearStencilFields();

                // Prepare stencil for voxelization.
                PreprocessStencilFaces();

                // Voxelize incidence field.
                SampleStencilGeometry(info, 0.35);

                // Sample stationary proximity field.
                SampleStencilProximity(info, 0.6);

                // Perform actual union operation.
                ApplyMergeOperation(info, 0.05);

                // Propagate updated proximity across domains.
                PropagateStencilProximity();

                // Retrieve changes from unparallelized operations.
                FinishStencilDelta();

                // Turn surface updates back on.
                AutoUpdateSurface = true;
                // Both flags end true on success, whatever they were before the procedure started.
                AutoUpdateModulus = true;

                info.Progress = 1.0;
                info.Result = TaskResult.Success;
            }

            catch (Exception)
            {
                RollBackStencilProcedure(info, delta);
            }

            finally
            { 
                // Cleared on success and failure alike, so a later merge or subtraction can start.
                this.MainTask = null;
                Monitor.Exit(this.SyncSurface); 
            }
        }

        /// <summary>
        /// Same pipeline and rollback as MergeStencilProcedure, except that the boolean step takes
        /// the difference instead of the union.
        /// </summary>
        private void SubtractStencilProcedure(IParallelExecution info)
        {
            Monitor.Enter(this.SyncSurface);

            var delta = default(DeltaStencil);

            try
            {
                // Turn off surface updates.
                AutoUpdateSurface = false;
                AutoUpdateModulus = false;

                // Prepare relevant domain partitions.
                MarkStencilBlocks();

                // Create histrogram delta.
                CreateStencilDelta();

                // Set only after the push, so the catch block can tell a failure before it from one
                // after it.
                delta = this.UndoDeltas.Last() as DeltaStencil;

                // Clear temporary fields.
                ClearStencilFields();

                // Prepare stencil for voxelization.
                PreprocessStencilFaces();

                // Voxelize incidence field.
                SampleStencilGeometry(info, 0.35);
                
                // Sample stationary proximity field.
                SampleStencilProximity(info, 0.6);

                // Perform actual difference operation.
                ApplySubtractOperation(info, 0.05);

                // Propagate updated proximity across domains.
                PropagateStencilProximity();

                // Retrieve changes from unparallelized operations.
                FinishStencilDelta();

                // Turn surface updates back on.
                AutoUpdateSurface = true;
                AutoUpdateModulus = true;

                info.Progress = 1.0;
                info.Result = TaskResult.Success;
            }

            catch (Exception)
            {
                RollBackStencilProcedure(info, delta);
            }

            finally
            {
                this.MainTask = null;
                Monitor.Exit(this.SyncSurface);
            }
        }

        /// <summary>
        /// Merges the surface under the lock, so a background pass cannot rewrite block meshes
        /// halfway through the merge. Failures are reported through the execution result and are
        /// not rethrown.
        /// </summary>
        private void ExportProcedure(IParallelExecution execution, IRenderMesh mesh)
        {
            Monitor.Enter(this.SyncSurface);

            try
            {
                MeshHelper.Merge(this.Surface.Mesh.Blocks, mesh);

                execution.Progress = 1.0;
                execution.Result = TaskResult.Success;
            }
            catch (Exception)
            {
                execution.Result = TaskResult.Failure;
            }
            finally { Monitor.Exit(this.SyncSurface); }
        }

        /// <summary>
        /// Offset pipeline with shares 0.05 for the snapshot, 0.2 for a distance rebuild, 0.5 for
        /// the shift, another 0.2 for a rebuild and 0.05 for the final snapshot, which add up to
        /// 1.0. Marking every block makes the background loop re-extract the whole surface
        /// afterwards.
        /// </summary>
        private void ApplyOffsetProcedure(IParallelExecution execution, double offset)
        {
            Monitor.Enter(this.SyncSurface);

            var delta = default(DeltaOffset);

            try
            {
                CreateOffsetDelta(execution, 0.05);

                // Non-null only once the full-grid snapshot is on the undo list; the catch block
                // uses this to decide whether there is anything to restore.
                delta = this.UndoDeltas.Last() as DeltaOffset;

                RecomputeDistanceField(execution, 0.2);
                
                ApplyOffsetToDistanceField(execution, 0.5, offset);

                RecomputeDistanceField(execution, 0.2);

                FinishOffsetDelta(execution, 0.05);

                // Mark all sculpt blocks for update.
                MarkAllBlocks();

                execution.CheckStatus();
                execution.Progress = 1.0;
                execution.Result = TaskResult.Success;
            }

            catch (Exception)
            {
                // The popped delta is the one pushed by CreateOffsetDelta, since the lock has been
                // held the whole time. Every cell is restored from its original values.
                if (!(delta is null))
                {
                    var curr = this.UndoDeltas.Last() as DeltaOffset;
                    this.UndoDeltas.RemoveLast();

                    foreach (var i in curr.Range)
                    {
                        this.Project.Data.Sculpt.Domains[i] = curr.OriginalIncidence[i];
                        this.Project.Data.Sculpt.DistanceField[i] = curr.OriginalProximity[i];
                        this.DirtyRange |= curr.Range;
                    }
                }

                execution.Result = TaskResult.Failure;
            }

            finally { Monitor.Exit(this.SyncSurface); }
        }

        #endregion


        #region Coroutines

        /// <summary>
        /// Refuses to export when the surface has no blocks. Otherwise it merges the surface into a
        /// fresh render mesh on a parallel worker and then waits for the exporter to write that
        /// mesh as STL.
        /// </summary>
        private IEnumerator ExportToFileRoutine(ICoroutineExecution info, string filepath)
        {
            // Make sure the object is initialized.
            if (Surface.Mesh.BlockCount == 0)
            {
                yield return new DialogFailure("The export mesh is empty.").Begin();
                info.Result = TaskResult.Failure;
                yield break;
            }

            // The surface is merged into a mesh of its own, so no exported model is needed.
            var mesh = Application.Instance.DataProvider.CreateRenderMesh();
            // Waits for the merge to finish before the writer reads the mesh.
            yield return Parallel.Run(ex => this.ExportProcedure(ex, mesh));

            // Launch the exporter.
            yield return new LegacyModelExporter().WriteToSTL(filepath, mesh);

            // Mark as finished.
            info.Progress = 1.0;
            info.Result = TaskResult.Success;
        }

        /// <summary>
        /// Creates the exported model, named "Sculpt", on first use and reuses it on later calls.
        /// Each export merges the surface into that model's mesh.
        /// </summary>
        private IEnumerator ExportToModelRoutine(ICoroutineExecution info)
        {
            if (this.Project.Data.Sculpt.ExportedModel is null)
            {
                var data = Application.Instance.ModelingKernel.CreateModelData();
                this.Project.Data.Sculpt.ExportedModel = ImportModel.Create(this.Project.Data, this.Project.Workspace, data, "Sculpt");
            }

            // Do the export.
            yield return Parallel.Run(ex => this.ExportProcedure(ex, this.Project.Data.Sculpt.ExportedModel.Data.Mesh));

            // Mark as finished.
            info.Progress = 1.0;
            info.Result = TaskResult.Success;
        }

        /// <summary>
        /// Runs only after initialization. It asks for the offset in a dialog, clears redo history,
        /// starts ApplyOffsetProcedure as a parallel task and waits on its progress dialog. The
        /// routine reports Success once that dialog returns, whatever result the task itself
        /// recorded.
        /// </summary>
        private IEnumerator ApplyOffsetRoutine(ICoroutineExecution info)
        {
            // No live model, no offset.
            if (this.UpdateSurfaceTask is null)
            {
                yield return new DialogFailure("This operation can only be performed on an initialized sculpt.").Begin();
                info.Result = TaskResult.Failure;
                yield break;
            }

            // The offset value is read from this dialog only after it closes without cancel.
            var dialog1 = new DialogOffset();
            yield return dialog1.Begin();

            // Abort if cancelled.
            if (dialog1.Cancelled)
            {
                info.Result = TaskResult.Failure;
                yield break;
            }

            // Invalidate all current redo options.
            this.RedoDeltas.Clear();

            // Create and run main task.
            var task = new ParallelTask("ApplyOffsetProcedure", ex => this.ApplyOffsetProcedure(ex, dialog1.Offset));
            task.Execute();

            // Launch dialog.
            var dialog2 = new DialogTask(task);
            yield return dialog2.Begin();

            // Finish routine result.
            info.Progress = 1.0;
            info.Result = TaskResult.Success;
        }
        
        #endregion


        #region Routines

        /// <summary>
        /// Trims the undo list and pushes a delta sized to the whole grid, then copies every cell's
        /// domain id and distance into its original fields. A later exception can therefore restore
        /// the exact pre-offset state.
        /// </summary>
        private void CreateOffsetDelta(IParallelExecution execution, double share)
        {
            // Make room.
            while (UndoDeltas.Count >= (int)UndoStackDepth) UndoDeltas.RemoveFirst();

            // Create offset delta.
            var delta = new DeltaOffset(this.Project.Data.Sculpt.Proximity.WorldBounds, this.Project.Data.Sculpt.Proximity.GridResolution);
            this.UndoDeltas.AddLast(delta);

            foreach (var i in this.Project.Data.Sculpt.Proximity.GridRange)
            {
                delta.OriginalIncidence[i] = this.Project.Data.Sculpt.Domains[i];
                delta.OriginalProximity[i] = this.Project.Data.Sculpt.DistanceField[i];
            }

            execution.Progress += share;
        }

        /// <summary>
        /// Throws when the newest delta is not an offset delta, which sends the caller to its catch
        /// block. Otherwise it records every cell's final values as the modified snapshot.
        /// </summary>
        private void FinishOffsetDelta(IParallelExecution execution, double share)
        {
            if (this.UndoDeltas.Last.Value is DeltaOffset delta)
            {
                foreach (var i in this.Project.Data.Sculpt.Proximity.GridRange)
                {
                    delta.ModifiedIncidence[i] = this.Project.Data.Sculpt.Domains[i];
                    delta.ModifiedProximity[i] = this.Project.Data.Sculpt.DistanceField[i];
                }
            }

            else throw new Exception();

            execution.Progress += share;
        }

        /// <summary>
        /// Rebuilds the whole distance field by fast marching, with one cell width as the spacing
        /// and no distance cap. The status check first lets cancellation take effect between
        /// pipeline steps.
        /// </summary>
        private void RecomputeDistanceField(IParallelExecution execution, double share)
        {
            execution.CheckStatus();
            var field = this.Project.Data.Sculpt.DistanceField;
            Application.Instance.DataProvider.FastMarchingMethod(field, field.GridRange, field.CellSize.X1, double.MaxValue, false);
            execution.Progress += share;
        }

        /// <summary>
        /// Treats casting cells as negative distances, shifts every signed value by -offset, and
        /// reassigns each cell to casting or molding by the sign. Casting at 0.3 with offset 0.5
        /// gives -0.8, so the cell stays casting at distance 0.8. Molding at 0.3 gives -0.2, so the
        /// cell becomes casting at 0.2. A positive offset therefore grows the casting region. Cells
        /// of any other domain are treated like molding cells and end up casting or molding.
        /// </summary>
        private void ApplyOffsetToDistanceField(IParallelExecution execution, double share, double offset)
        {
            // Get relevant domains.
            var casting = this.Project.Data.DefaultCastingDomain.Id;
            var molding = this.Project.Data.DefaultMoldingDomain.Id;

            var proximity = this.Project.Data.Sculpt.DistanceField;
            var incidence = this.Project.Data.Sculpt.Domains;
            var cells = proximity.CellCount;
            // Progress is reported relative to its value on entry; it is 0.25 at this point in
            // ApplyOffsetProcedure.
            var start = execution.Progress;

            for (var i = 0UL; i < cells; i++)
            {
                var v = 0.0;

                if (incidence[i] == casting)
                {
                    v = -proximity[i] - offset;
                }

                else
                {
                    v = proximity[i] - offset;
                }

                incidence[i] = v < 0 ? casting : molding;
                proximity[i] = Function.Abs(v);

                // Reports about every hundredth of the grid. With start 0.25, share 0.5 and
                // 1,000,000 cells, i = 499,999 reports 0.25 + 0.5 * 0.5 = 0.5.
                if (i % (cells / 100) == 0)
                {
                    execution.CheckStatus();
                    execution.Progress = start + share * ((i + 1) / (double)cells);
                }
            }
        }

        /// <summary>
        /// Builds fresh scratch and incremental fields with the same bounds, resolution and
        /// defaults as Domains and DistanceField, binds a new toolbox to them, clears DirtyRange
        /// and resets the tool settings. Repeated calls replace the fields but start the background
        /// task only once.
        /// </summary>
        private void InitAllTheFooStuffWithMagic()
        {
            // Prepare stencil and toolbox.
            this.StencilIncidence = Application.Instance.DataProvider.CreateDenseDataFieldUniqueId(this.Project.Data.Sculpt.Domains.WorldBounds, this.Project.Data.Sculpt.Domains.GridResolution, this.Project.Data.Sculpt.Domains.DefaultValue);
            this.StencilProximity = Application.Instance.DataProvider.CreateDenseScalarFieldReal(this.Project.Data.Sculpt.DistanceField.WorldBounds, this.Project.Data.Sculpt.DistanceField.GridResolution, this.Project.Data.Sculpt.DistanceField.DefaultValue);
            this.IncrementalIncidence = Application.Instance.DataProvider.CreateSparseDataFieldUniqueId(this.Project.Data.Sculpt.Domains.WorldBounds, this.Project.Data.Sculpt.Domains.GridResolution, this.Project.Data.Sculpt.Domains.DefaultValue);
            this.IncrementalProximity = Application.Instance.DataProvider.CreateSparseScalarFieldReal(this.Project.Data.Sculpt.DistanceField.WorldBounds, this.Project.Data.Sculpt.DistanceField.GridResolution, this.Project.Data.Sculpt.DistanceField.DefaultValue);
            this.Toolbox = Application.Instance.ModelingKernel.CreateSculptingToolbox(this.Project.Data.Sculpt.Domains, this.Project.Data.Sculpt.DistanceField, this.IncrementalIncidence, this.IncrementalProximity);
            this.DirtyRange = RegularRange.Empty;

            // Must follow the creation of IncrementalProximity, because both maxima read it. With
            // a 0.2 cell width the radius becomes 1.0 and the strength 0.05. Setting these
            // properties also fires the pointer handlers.
            this.ToolRadius = this.MaxToolRadius * 0.5;
            this.ToolStrength = this.MaxToolStrength * 0.5;
            this.ToolOperation = SculptingBrushOperation.Inflate;
            this.ToolId = this.Project.Data.DefaultCastingDomain.Id;

            // Launch surface updates in background.
            if (UpdateSurfaceTask is null)
            {
                UpdateSurfaceTask = new ParallelTask(Format.Caption(nameof(UpdateSurfaceProcedure)), UpdateSurfaceProcedure);
                UpdateSurfaceTask.Execute();
            }
        }

        /// <summary>
        /// Flags every sculpt block, so the next extraction pass rebuilds the whole surface.
        /// </summary>
        private void MarkAllBlocks()
        {
            foreach (var block in this.Project.Data.Sculpt.SculptLayout.Blocks)
            {
                block.UpdateSculptSurface = true;
            }
        }

        /// <summary>
        /// Does nothing for an empty DirtyRange. Otherwise it grows the range by one cell on each
        /// side and clamps the low corner at zero for unsigned indices: a minimum of (0,5,2)
        /// becomes Max((0,5,2),(1,1,1)) - 1 = (0,4,1). Every block intersecting the grown range is
        /// flagged, so a neighbouring block is rebuilt even if none of its own cells changed. The
        /// range is then reset.
        /// </summary>
        private void MarkModifiedBlocks()
        {
            if (this.DirtyRange.IsEmpty) return;

            this.Modified(this, EventArgs.Empty);

            // Get dirty area with some safety margin.
            var safe = new RegularRange(Function.Max(this.DirtyRange.Min, Natural3.One) - 1, this.DirtyRange.Max + 1);

            foreach (var block in this.Project.Data.Sculpt.SculptLayout.Blocks)
            {
                if (block.Range.Intersects(safe))
                {
                    block.UpdateSculptSurface = true;
                }
            }

            this.DirtyRange = RegularRange.Empty;
        }

        /// <summary>
        /// Gathers the faces of every modified model instance in the casting domain into one face
        /// tree, then samples distances into DistanceField for each flagged block. Progress
        /// advances by an equal step per flagged block.
        /// </summary>
        private void SampleProximity(IParallelExecution info, double share)
        {
            // Prepare face aggregator (includes all object types).
            var allFaces = Application.Instance.DataProvider.CreateFaceTree();
            var castingId = this.Project.Data.DefaultCastingDomain.Id;
            

            this.Project.Data.LayoutRoot.Filter<Origin>()
                
                .Where(x => x.Instance != null && x.Instance.Model != null &&
                            x.Instance.Modified && x.Instance.Domain.Id == castingId)
                
                .ToList()

                .ForEach(origin =>
                { 
                    // A places the origin in the layout and B applies the instance data's own
                    // scale, rotation and translation. Their product puts the mesh into grid world
                    // space.
                    var A = Real4x4.AffineTransformation(origin.Scale, origin.Rotation, origin.Position);
                    var B = Real4x4.AffineTransformation(origin.Instance.Data.Scale, origin.Instance.Data.Rotation, origin.Instance.Data.Translation);

                    Application.Instance.ComputationModule.MeshPreprocessing(allFaces, origin.Instance.Data.Mesh, Function.ProductMatrix(A, B));
                });

            // Sample mesh proximity in multiple passes.
            var count = 0;
            foreach (var x in this.Project.Data.Sculpt.SculptLayout.Blocks)
            {
                if (x.UpdateSculptSurface) count++;
            }

            var step = share / count;

            foreach (var x in this.Project.Data.Sculpt.SculptLayout.Blocks)
            {
                if (x.UpdateSculptSurface == false) continue;

                Application.Instance.ComputationModule.SampleProximity(this.Project.Data.Sculpt.DistanceField, allFaces, x.Range, 5UL);
                info.Progress += step;
            }
        }
        
        /// <summary>
        /// Re-extracts the surface mesh of each flagged block into Surface.Mesh at that block's
        /// position, then clears the flag so later passes skip the block until it is marked again.
        /// </summary>
        private void UpdateSurface(IParallelExecution info, double share)
        {
            var count = 0;
            foreach (var x in this.Project.Data.Sculpt.SculptLayout.Blocks)
            {
                if (x.UpdateSculptSurface) count++;
            }

            var step = share / count;

            // Extract mesh for changed blocks.
            var castingId = this.Project.Data.DefaultCastingDomain.Id;
            foreach (var x in this.Project.Data.Sculpt.SculptLayout.Blocks)
            {
                if (x.UpdateSculptSurface)
                {
                    Application.Instance.ComputationModule.ExtractSculptingSurface(this.Project.Data.Sculpt.Domains, this.Project.Data.Sculpt.DistanceField, this.Project.Data.Sculpt.Indices, x.Range, castingId, this.Surface.Mesh[x.Position], this.Project.Data.Sculpt.TempScalars, this.Project.Data.Sculpt.TempScalars);
                    info.Progress += step;
                    x.UpdateSculptSurface = false;
                }
            }
        }

        /// <summary>
        /// Detaches the previous stencil and attaches the new one under the workspace gizmos, so
        /// only the current stencil is shown. A value that is not a StencilEntity is skipped on
        /// either side.
        /// </summary>
        private void HandleStencilChanged(object sender, ValueChangedArgs<IEntity> e)
        {
            if (e.PreviousValue is StencilEntity oldStencil)
            {
                oldStencil.Parent = null;
            }

            if (e.CurrentValue is StencilEntity newStencil)
            {
                newStencil.Parent = this.Workspace.Gizmos;
            }
        }

        /// <summary>
        /// Hides the brush pointer in every view when the operation is None and shows it otherwise.
        /// </summary>
        private void HandleToolChanged(object sender, ValueChangedArgs<ulong> e)
        {
            if (this.ToolOperation == SculptingBrushOperation.None)
            {
                foreach (var view in Application.Instance.UserInterface.Views)
                {
                    view.Pointer.Enabled = Logical.False;
                }
            }

            else
            {
                foreach (var view in Application.Instance.UserInterface.Views)
                {
                    view.Pointer.Enabled = Logical.True;
                }
            }
        }

        /// <summary>
        /// Applies a new depth at once by dropping the oldest entries. It uses &gt; instead of
        /// &gt;= because no push follows: going from 15 entries to depth 10 removes 5.
        /// </summary>
        private void HandleUndoStackDepthChanged(object sender, ValueChangedArgs<ulong> e)
        {
            while (UndoDeltas.Count > (int)UndoStackDepth)
            {
                UndoDeltas.RemoveFirst();
            }
        }

        /// <summary>
        /// Keeps every view's pointer radius equal to the tool radius.
        /// </summary>
        private void HandleToolRadiusChanged(object sender, ValueChangedArgs<double> e)
        {
            var radius = e.CurrentValue;
            
            foreach (var view in Application.Instance.UserInterface.Views)
            {
                view.Pointer.Radius = radius;
            }
        }

        /// <summary>
        /// The pointer's alpha becomes the strength as a fraction of its maximum, clamped to [0,1].
        /// Strength 0.05 with a maximum of 0.1 gives 0.5. The colour channels are kept.
        /// </summary>
        private void HandleToolStrengthChanged(object sender, ValueChangedArgs<double> e)
        {
            // Update pointer tint to reflect strength.
            var lerp = Function.InverseLerp(this.ToolStrength, 0.0, this.MaxToolStrength, true);
            foreach (var view in Application.Instance.UserInterface.Views)
            {
                var color = view.Pointer.Tint;
                view.Pointer.Tint = new Color(color.Rf, color.Gf, color.Bf, lerp);
            }
        }

        /// <summary>
        /// Flags every block's isosurface for refresh under the surface lock when the threshold
        /// changes.
        /// </summary>
        private void HandleThresholdChanged(object sender, ValueChangedArgs<double> e)
        {
            lock (this.SyncSurface)
            {
                foreach (var x in this.Project.Data.Sculpt.SculptLayout.Blocks)
                {
                    x.UpdateSculptIsosurface = true;
                }
            }
        }

        /// <summary>
        /// Cancels whichever tasks exist; the null-conditionals skip tasks that were never created.
        /// </summary>
        private void HandleApplicationShutdown()
        {
            this.MainTask?.Cancel();
            this.UpdateSurfaceTask?.Cancel();
            this.UpdateModulusTask?.Cancel();
        }

        /// <summary>
        /// Takes the stencil's world-space bounds, or an empty box when it has no mesh, and widens
        /// them by one block size in every direction. Blocks intersecting the widened box are
        /// flagged for the stencil and their ranges are added to DirtyRange, while all other blocks
        /// are unflagged. DirtyRange may still hold pending stroke changes, and the stencil delta
        /// snapshots those cells too.
        /// </summary>
        private void MarkStencilBlocks()
        {
            // Get the stencil bounds, incl. transform.
            var box = AlignedBox.Transformation(this.Stencil.Mesh?.Bounds ?? AlignedBox.Empty, this.Stencil.Transform.Matrix);

            // Extend a block's distance range in all directions for approximation.
            var a = box.Min - this.Project.Data.Sculpt.SculptLayout.BlockSize;
            // With a block size of 4 per axis, a box from x = 10 to x = 20 becomes x = 6 to x =
            // 24.
            var b = box.Max + this.Project.Data.Sculpt.SculptLayout.BlockSize;
            var box2 = AlignedBox.FromLimits(a, b);

            foreach (var block in this.Project.Data.Sculpt.SculptLayout.Blocks)
            {
                if (block.Bounds.Intersects(box2))
                {
                    block.UpdateStencil = true;
                    this.DirtyRange |= block.Range;
                }
                else
                {
                    block.UpdateStencil = false;
                }
            }
        }

        /// <summary>
        /// Snapshots the current DirtyRange into a delta whose box starts at DirtyRange.Min, with
        /// world bounds taken from the same cell range. The delta is named after the stencil.
        /// </summary>
        private void CreateStencilDelta()
        {
            // Make room.
            while (UndoDeltas.Count >= (int)UndoStackDepth) UndoDeltas.RemoveFirst();

            // Create stencil delta.
            var delta = new DeltaStencil(this.StencilProximity.RangeToBounds(this.DirtyRange), this.DirtyRange.Size, this.DirtyRange.Min) { Name = this.Stencil.Name };
            this.UndoDeltas.AddLast(delta);

            foreach (var i in this.DirtyRange)
            {
                var j = i - delta.Offset;
                delta.OriginalIncidence[j] = this.Project.Data.Sculpt.Domains[i];
                delta.OriginalProximity[j] = this.Project.Data.Sculpt.DistanceField[i];
            }
        }

        /// <summary>
        /// Throws when the newest delta is not a stencil delta. It must use the same DirtyRange as
        /// CreateStencilDelta, which no step between the two calls changes.
        /// </summary>
        private void FinishStencilDelta()
        {
            if (this.UndoDeltas.Last.Value is DeltaStencil delta)
            {
                foreach (var i in this.DirtyRange)
                {
                    var j = i - delta.Offset;
                    delta.ModifiedIncidence[j] = this.Project.Data.Sculpt.Domains[i];
                    delta.ModifiedProximity[j] = this.Project.Data.Sculpt.DistanceField[i];
                }
            }

            else throw new Exception();
        }

        /// <summary>
        /// Ends a failed stencil merge or subtraction. Once its delta was pushed, the stencil's
        /// cells are restored from the original snapshot, the half-finished delta is dropped from
        /// the undo list, and the range is queued for a surface refresh.
        /// </summary>
        private void RollBackStencilProcedure(IParallelExecution info, DeltaStencil delta)
        {
            // A null delta means the failure came before the push, so the undo list still ends
            // with an earlier edit that must stay. Because the lock has been held throughout, the
            // last entry is this procedure's own delta.
            if (!(delta is null))
            {
                this.UndoDeltas.RemoveLast();

                foreach (var i in delta.Range)
                {
                    var j = i - delta.Offset;
                    this.Project.Data.Sculpt.Domains[i] = delta.OriginalIncidence[j];
                    this.Project.Data.Sculpt.DistanceField[i] = delta.OriginalProximity[j];
                }

                this.DirtyRange |= delta.Range;
            }

            // Turn surface updates back on.
            AutoUpdateSurface = true;
            AutoUpdateModulus = true;

            info.Result = TaskResult.Failure;
        }

        /// <summary>
        /// Resets both scratch fields, so values from an earlier stencil cannot leak into this
        /// boolean operation.
        /// </summary>
        private void ClearStencilFields()
        {
            this.StencilIncidence.Fill(UniqueId.Nil);
            this.StencilProximity.Fill(this.StencilProximity.DefaultValue);
        }

        /// <summary>
        /// Builds a face tree from the stencil mesh in world space for voxelization. Without a
        /// mesh, MeshFaces is left unchanged.
        /// </summary>
        private void PreprocessStencilFaces()
        {
            if (this.Stencil.Mesh is null) return;

            this.Stencil.MeshFaces = Application.Instance.DataProvider.CreateFaceTree();
            Application.Instance.ComputationModule.MeshPreprocessing(this.Stencil.MeshFaces, this.Stencil.Mesh, this.Stencil.Transform.Matrix);
        }

        /// <summary>
        /// Voxelizes the stencil into the scratch fields for each block flagged by
        /// MarkStencilBlocks. Covered cells are tagged with ToolId, so the current tool's domain
        /// decides which domain the merge adds or removes.
        /// </summary>
        public void SampleStencilGeometry(IParallelExecution info, double share)
        {
            Log.Report(nameof(SampleStencilGeometry));

            // Sample incidence field from mesh.
            var count = 0;
            foreach (var x in this.Project.Data.Sculpt.SculptLayout.Blocks)
            {
                if (x.UpdateStencil) count++;
            }

            var step = share / count;

            foreach (var x in this.Project.Data.Sculpt.SculptLayout.Blocks)
            {
                if (x.UpdateStencil == false) continue;

                Application.Instance.ComputationModule.SampleGeometry(this.StencilIncidence, this.StencilProximity, this.Project.Data.Sculpt.DummyFieldReal3, this.Project.Data.Sculpt.ParityMap, this.Stencil.MeshFaces, false, x.Range, this.ToolId, 5UL);
                info.Progress += step;
            }
        }

        /// <summary>
        /// Fast-marches the stencil's scratch distances within each flagged block, with spacing and
        /// limit both set to five cell widths.
        /// </summary>
        private void SampleStencilProximity(IParallelExecution info, double share)
        {
            Log.Report(nameof(SampleStencilProximity));

            // Sample proximity field from incidence.
            var count = 0;
            foreach (var x in this.Project.Data.Sculpt.SculptLayout.Blocks)
            {
                if (x.UpdateStencil) count++;
            }

            var step = share / count;

            foreach (var x in this.Project.Data.Sculpt.SculptLayout.Blocks)
            {
                if (x.UpdateStencil == false) continue;

                Application.Instance.DataProvider.FastMarchingMethod(this.StencilProximity, x.Range, this.Project.Data.Sculpt.DistanceField.CellSize.X1 * 5.0, this.Project.Data.Sculpt.DistanceField.CellSize.X1 * 5.0, false);
                info.Progress += step;
            }
        }

        /// <summary>
        /// Writes the union of the sculpt and the stencil straight back into Domains and
        /// DistanceField, since these fields serve as both input and output.
        /// </summary>
        private void ApplyMergeOperation(IParallelExecution info, double share)
        {
            Log.Report(nameof(ApplyMergeOperation));
            Application.Instance.ModelingKernel.CreateBooleanOperation(this.Project.Data.Sculpt.Domains, this.Project.Data.Sculpt.DistanceField, this.StencilIncidence, this.StencilProximity, this.Project.Data.Sculpt.Domains, this.Project.Data.Sculpt.DistanceField).FindUnion();
        }

        /// <summary>
        /// Same call as the merge, but it computes the difference, which carves the stencil out of
        /// the sculpt.
        /// </summary>
        private void ApplySubtractOperation(IParallelExecution info, double share)
        {
            Log.Report(nameof(ApplySubtractOperation));
            Application.Instance.ModelingKernel.CreateBooleanOperation(this.Project.Data.Sculpt.Domains, this.Project.Data.Sculpt.DistanceField, this.StencilIncidence, this.StencilProximity, this.Project.Data.Sculpt.Domains, this.Project.Data.Sculpt.DistanceField).FindDifference();
        }

        /// <summary>
        /// Fast-marches the sculpt distance field over the whole base layout range with a
        /// five-cell-width band. This repairs distances around the new boundary, including cells
        /// outside the stencil blocks.
        /// </summary>
        private void PropagateStencilProximity()
        {
            Log.Report(nameof(PropagateStencilProximity));
            Application.Instance.DataProvider.FastMarchingMethod(this.Project.Data.Sculpt.DistanceField, this.Project.Data.Sculpt.BaseLayout.Range, this.Project.Data.Sculpt.DistanceField.CellSize.X1 * 5.0, this.Project.Data.Sculpt.DistanceField.CellSize.X1 * 5.0, false);
        }

        #endregion


        #region Handlers

        /// <summary>
        /// Switches the primary view to sculpting mode and enables a green brush pointer in every
        /// view.
        /// </summary>
        public void OnShowMenu()
        {
            Application.Instance.UserInterface.PrimaryView.Mode = ViewMode.Sculpting;

            foreach (var view in Application.Instance.UserInterface.Views)
            {
                view.Pointer.Enabled = Logical.True;
                view.Pointer.Tint = Color.Green;
            }
        }

        public void OnHideMenu()
        {
        }

        public void OnShowToolBar()
        {
        }

        public void OnHideToolBar()
        {
        }

        #endregion
    }
}
