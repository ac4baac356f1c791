/*
 * Runs a dialog panel for feeding zones of a casting project. It exposes derived read-only values
 * (casting volume, shrinkage, volume deficit, material temperatures), a few settings, commands and
 * a table over Project.Data.FeedingZones. The constructor registers all of these as features,
 * subscribes to list changes and to the volume share property of each zone, and starts a
 * background coroutine. Every 500 ms that coroutine recomputes material values, volumes, per-zone
 * deficits and per-feeder compensation, and refreshes the sum message. Commands either act on the
 * zone list directly or run coroutines that await dialogs; hotspot creation feeds hotspot
 * positions to a computation and turns its volumes into zone shares.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Math;
using Ixbera.Base.Text;
using Ixbera.Main.Analysis;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;
using ICurveReal = Ixbera.Main.Data.ICurveReal;
using Ixbera.Main.Design;
using Ixbera.Main.Design.Instances;
using Ixbera.Main.Design.Patterns;

namespace Ixbera.Main.View
{
    /// <summary>
    /// The panel keeps no zone data of its own. Every command and the background loop read and
    /// write the project's FeedingZones, Subdomains and Annotations; the panel holds only derived
    /// values in its property features.
    /// </summary>
    public sealed class PanelFeedingZones : Entity, IMenuContext
    {
        /// <summary>
        /// Project
        /// </summary>
        public Project Project { get; }

        /// <summary>
        /// Toggle for the menu
        /// </summary>
        public ICommandToggle MenuToggle { get; private set; }

        /// <summary>
        /// Caption of the dialog panel
        /// </summary>
        public string Caption => "Feeding Zones";

        /// <summary>
        /// Description of the dialog panel
        /// </summary>
        public string Description => "Declaration of feeding zones for theoretical feeder volume computation";

        /// <summary>
        /// Volume of all objects marked as casting volumes
        /// </summary>
		public double CastingVolume { get => CastingVolumeProperty.Value; set => CastingVolumeProperty.Value = value; }
		/// <summary>
		/// Within this class only the background loop and the volume selection routine write this
		/// value. The coercion set in the constructor raises negative input to 0.
		/// </summary>
		public IPropertyReal CastingVolumeProperty { get; private set; }

        /// <summary>
        /// Expected volume shrinkage during solidification
        /// </summary>
		public double ExpectedShrinkage { get => ExpectedShrinkageProperty.Value; set => ExpectedShrinkageProperty.Value = value; }
		/// <summary>
		/// The background loop writes this value while AutoComputeShrinkage is true. Otherwise the
		/// loop leaves it alone, so an entered value persists.
		/// </summary>
		public IPropertyReal ExpectedShrinkageProperty { get; private set; }

        /// <summary>
        /// Expected volume deficit to be compensated by the feeders
        /// </summary>
        public double VolumeDeficit { get => VolumeDeficitProperty.Value; set => VolumeDeficitProperty.Value = value; }
        /// <summary>
        /// Recomputed on every loop pass as ExpectedShrinkage percent of CastingVolume, so a value
        /// set from outside lasts at most until the next pass.
        /// </summary>
        public IPropertyReal VolumeDeficitProperty { get; private set; }

        /// <summary>
		/// Automatical computation of total shrinkage
		/// </summary>
		public bool AutoComputeShrinkage { get => AutoComputeShrinkageProperty.Boolean; set => AutoComputeShrinkageProperty.Boolean = value; }
		/// <summary>
		/// Starts as true, which matches ExpectedShrinkageProperty starting non-editable; the
		/// change handler keeps the two opposite.
		/// </summary>
		public IPropertyLogical AutoComputeShrinkageProperty { get; private set; }

        /// <summary>
        /// Solution object for the modulus field
        /// </summary>
        public SolutionBase ModulusSolution { get => ModulusSolutionProperty.Value as SolutionBase; private set => ModulusSolutionProperty.Value = value; }
		/// <summary>
		/// The getter yields null when the held entity is not a SolutionBase. Both routines that
		/// need the field treat null, or a solution whose state is not Ready, as missing.
		/// </summary>
		public IPropertyEntity ModulusSolutionProperty { get; private set; }

        /// <summary>
        /// Casting material the modulus is fetched from
        /// </summary>
        public ICastingMaterial CastingMaterial { get => CastingMaterialProperty.Value as ICastingMaterial; private set => CastingMaterialProperty.Value = value; }
		/// <summary>
		/// Refreshed by the background loop from the default casting domain. It is null when that
		/// domain is absent or its material is not an ICastingMaterial.
		/// </summary>
		public IPropertyEntity CastingMaterialProperty { get; private set; }

        /// <summary>
        /// Initial temperature specified by the casting domain
        /// </summary>
        public double InitialTemperature { get => InitialTemperatureProperty.Value; private set => InitialTemperatureProperty.Value = value; }
		/// <summary>
		/// Both temperatures are copied by the background loop and reset to 0 when no casting
		/// material is found. They are the two points at which the density curve is sampled for the
		/// shrinkage.
		/// </summary>
		public IPropertyReal InitialTemperatureProperty { get; private set; }

        /// <summary>
        /// Solidus temperature of the casting material
        /// </summary>
        public double SolidusTemperature { get => SolidusTemperatureProperty.Value; private set => SolidusTemperatureProperty.Value = value; }
        public IPropertyReal SolidusTemperatureProperty { get; private set; }

        /// <summary>
        /// Command for creating a new feeding zones
        /// </summary>
        public ICommand CreateCommand { get; private set; }

        /// <summary>
        /// Command for removing the marked feeding zones
        /// </summary>
        public ICommand RemoveCommand { get; private set; }

        /// <summary>
        /// Command for clearing all feeding zones
        /// </summary>
        public ICommand ClearCommand { get; private set; }

        /// <summary>
        /// Command for hotspot based feeding zone creation
        /// </summary>
        public ICommand CreateFromHotspotsCommand { get; private set; }

        /// <summary>
        /// Command for fetching the modulus value
        /// </summary>
        public ICommand FetchModulusCommand { get; private set; }

        /// <summary>
        /// Command for auto assignment of feeders to feeding zones
        /// </summary>
        public ICommand AutoAssignFeedersCommand { get; private set; }

        /// <summary>
        /// Command for adjusting the feeder modulus to the required value
        /// </summary>
        public ICommand AdjustFeederModulusCommand { get; private set; }

        /// <summary>
        /// Command for marking all feeding zones
        /// </summary>
        public ICommand MarkAllCommand { get; private set; }

        /// <summary>
        /// Command for unmarking all feeding zones
        /// </summary>
        public ICommand MarkNoneCommand { get; private set; }

        /// <summary>
        /// Command for making all feeding zones visible
        /// </summary>
        public ICommand ShowAllCommand { get; private set; }

        /// <summary>
        /// Command for making all feeding zones invisible
        /// </summary>
        public ICommand ShowNoneCommand { get; private set; }

        /// <summary>
        /// Command for sorting all feeding zones ascending by their name
        /// </summary>
        public ICommand SortAscendingCommand { get; private set; }

        /// <summary>
        /// Command for sorting all feeding zones descending by their name
        /// </summary>
        public ICommand SortDescendingCommand { get; private set; }

        /// <summary>
        /// Message for the volume shares
        /// </summary>
        public PropertyStaticText MessageProperty { get; private set; }

        /// <summary>
        /// String rpresentation of the feeding zone message
        /// </summary>
        public string Message { get => MessageProperty.Value; set => MessageProperty.Value = value; }

        /// <summary>
        /// Feature for a list with all feeding zones
        /// </summary>
        public EntityTableView FeedingZonesView { get; private set; }

        /// <summary>
        /// Constructor
        /// </summary>
        public PanelFeedingZones(Project project) : base(UniqueId.CreateFromPRNG())
        {
            // The project is assigned first because the table view and the event subscriptions
            // below read Project.Data.
            this.Project = project;

            // Menu toggle

            AddFeature(MenuToggle = new CommandToggle()
            {
                Caption = this.Caption,
                Description = this.Description,
                Glyph = GlyphType.EditorFeedingZones,
                Action = () => Application.Instance.UserInterface.ShowMenuDialog(this),
                Requirements = 2ul
            });

            // Display only; the Max coercion keeps the shown casting volume at or above 0.
            AddFeature(CastingVolumeProperty = new PropertyReal()
            {
                Caption = Format.Caption("CastingVolume"),
                Value = 0.0,
                Precision = 0,
                Coercion = x => Function.Max(0.0, x),
                Unit = "cm³",
                Editable = false
            });

            // Clamp keeps shrinkage within 0 to 100 percent. A computed negative shrinkage, which
            // arises when the density at the initial temperature exceeds the one at solidus, is
            // stored as 0.
            AddFeature(ExpectedShrinkageProperty = new PropertyReal()
            {
                Caption = Format.Caption("ExpectedShrinkage"),
                Value = 0.0,
                Coercion = x => Function.Clamp(x, 0.0, 100.0),
                Precision = 1,
                Unit = "%",
                Editable = false
            });

            AddFeature(VolumeDeficitProperty = new PropertyReal()
            {
                Caption = Format.Caption("VolumeDeficit"),
                Value = 0.0,
                Precision = 0,
                Coercion = x => Function.Max(0.0, x),
                Unit = "cm³",
                Editable = false
            });

            // Starting as true means the shrinkage comes from the material density curve until the
            // user switches this off.
            AddFeature(AutoComputeShrinkageProperty = new PropertyLogical()
            {
                Caption = Format.Caption("AutoComputeShrinkage"),
                Boolean = true
            });

            // The selector below offers only solutions whose title contains "Modulus", compared
            // case-sensitively.
            Predicate<SolutionBase> filter = s => s.Title.Contains("Modulus");

            AddFeature(ModulusSolutionProperty = new PropertyEntity()
            {
                Caption = Format.Caption("ModulusSolution"),
                Selector = new SolutionSelector(filter),
                Unlinking = true
            });

            // Not editable because the background loop sets it from the default casting domain.
            AddFeature(CastingMaterialProperty = new PropertyEntity()
            {
                Caption = Format.Caption("CastingMaterial"),
                Editable = false
            });

            AddFeature(InitialTemperatureProperty = new PropertyReal()
            {
                Caption = Format.Caption("InitialTemperature"),
                Precision = 0,
                Unit = "°C",
                Editable = false
            });

            AddFeature(SolidusTemperatureProperty = new PropertyReal()
            {
                Caption = Format.Caption("SolidusTemperature"),
                Precision = 0,
                Unit = "°C",
                Editable = false
            });

            // Menu commands

            AddFeature(CreateCommand = new Command()
            {
                Caption = Format.Caption("Create"),
                Glyph = GlyphType.ItemCreate,
                Description = "Creates a new feeding zone.",
                Action = Create
            });

            AddFeature(RemoveCommand = new Command()
            {
                Caption = Format.Caption("Remove"),
                Glyph = GlyphType.ItemRemove,
                Description = "Removes the marked feeding zones.",
                Action = Remove
            });

            AddFeature(ClearCommand = new Command()
            {
                Caption = Format.Caption("Clear"),
                Glyph = GlyphType.ItemClear,
                Description = "Clears the list of all feeding zones.",
                Action = Clear
            });

            AddFeature(CreateFromHotspotsCommand = new Command()
            {
                Caption = Format.Caption("CreateFromHotspots"),
                Glyph = GlyphType.FeedingZonesCreateFromHotspots,
                Description = "Creates a new list of feeding zones from the current list of modulus hotspots.",
                Action = CreateFromHotspots
            });

            AddFeature(FetchModulusCommand = new Command()
            {
                Caption = Format.Caption("FetchModulus"),
                Glyph = GlyphType.FeedingZonesUpdateModulus,
                Description = "Updates the modulus value for all feeding zones from the currently active modulus field.",
                Action = FetchModulus
            });

            AddFeature(AutoAssignFeedersCommand = new Command()
            {
                Caption = Format.Caption("AutoAssignFeeders"),
                Glyph = GlyphType.FeedingZonesAssignSubdomain,
                Description = "Assigns the nearest feeder to each feeding zone.",
                Action = AutoAssignFeeders
            });

            AddFeature(AdjustFeederModulusCommand = new Command()
            {
                Caption = Format.Caption("AdjustFeederModulus"),
                Glyph = GlyphType.FeedingZonesAdjustFeeder,
                Description = "Adjusts the feeder modulus based on the associated feeding zones.",
                Action = AdjustFeederModulus
            });

            AddFeature(MarkAllCommand = new Command()
            {
                Caption = Format.Caption("MarkAll"),
                Description = "Marks all feeding zones in the project.",
                Glyph = GlyphType.ItemMarkAll,
                Action = MarkAll
            });

            AddFeature(MarkNoneCommand = new Command()
            {
                Caption = Format.Caption("MarkNone"),
                Description = "Unmarks all feeding zones in the project.",
                Glyph = GlyphType.ItemMarkNone,
                Action = MarkNone
            });

            AddFeature(ShowAllCommand = new Command()
            {
                Caption = Format.Caption("ShowAll"),
                Description = "Makes all feeding zones visible.",
                Glyph = GlyphType.ItemShowAll,
                Action = ShowAll
            });

            AddFeature(ShowNoneCommand = new Command()
            {
                Caption = Format.Caption("ShowNone"),
                Description = "Makes all feeding zones invisible.",
                Glyph = GlyphType.ItemShowNone,
                Action = ShowNone
            });

            AddFeature(SortAscendingCommand = new Command()
            {
                Caption = Format.Caption("SortAscending"),
                Description = "Sorts all feeding zones by their name in ascending order.",
                Glyph = GlyphType.ItemSortAscending,
                Action = SortAscending
            });

            AddFeature(SortDescendingCommand = new Command()
            {
                Caption = Format.Caption("SortDescending"),
                Description = "Sorts all feeding zones by their name in descending order.",
                Glyph = GlyphType.ItemSortDescending,
                Action = SortDescending
            });

            // Message text and tint are written only by the background routine started next, which
            // loops without end with a 500 ms pause per pass.
            AddFeature(MessageProperty = new PropertyStaticText());

            // Background coroutine

            Ixbera.Base.Async.Coroutine.Run(BackgroundUpdaterRoutine, nameof(BackgroundUpdaterRoutine));


            // The view is given the project's feeding zone list. The braced block that follows is
            // plain scoping that groups the column setup and the event subscriptions.
            FeedingZonesView = new EntityTableView(Project.Data.FeedingZones)
            {
                Caption = Format.Caption("Feeding Zones"),
                Removing = true
            };
            {
                AddFeature(FeedingZonesView);

                // Each column lambda uses "as" with "?.", so an entry that is not a FeedingZone
                // yields a null feature instead of an exception. The columns are, in order: mark
                // toggle, visibility toggle, name, volume share, assigned feeder and compensation.
                FeedingZonesView.AddColumn(new EntityTableToggleColumn
                {
                    Alignment = "Left",
                    Width = 26,
                    Feature = x => (x as FeedingZone)?.MarkedProperty
                });

                FeedingZonesView.AddColumn(new EntityTableToggleColumn
                {
                    Alignment = "Left",
                    Width = 26,
                    Feature = x => (x as FeedingZone)?.VisibleProperty
                });

                FeedingZonesView.AddColumn(new EntityTableNameColumn
                {
                    Alignment = "Left",
                    Width = 64
                });

                // Shows the share that the background loop turns into PartialVolume. Edits here
                // are rebalanced against the other zones by
                // HandleFeedingZoneVolumeFractionPropertyChanged when the field's focus changes.
                FeedingZonesView.AddColumn(new EntityTableTextColumn
                {
                    Header = "Vol. (%)",
                    Alignment = "Right",
                    Width = 48,
                    Feature = x => (x as FeedingZone)?.VolumeShareProperty
                });

                FeedingZonesView.AddColumn(new EntityTableReferenceColumn
                {
                    Header = "Feeder",
                    Alignment = "Left",
                    Width = 192,
                    Feature = x => (x as FeedingZone)?.FeederProperty
                });

                // The background loop writes compensation only for zones whose feeder is among the
                // project's Feeder or FeederVolume subdomains.
                FeedingZonesView.AddColumn(new EntityTableTextColumn
                {
                    Header = "Co. (%)",
                    Alignment = "Right",
                    Width = 48,
                    Feature = x => (x as FeedingZone)?.CompensationProperty
                });

                // Keeps ExpectedShrinkageProperty editable only while auto computation is off.
                AutoComputeShrinkageProperty.ValueChanged += HandleAutoComputeShrinkageChanged;

                // Zones added later are subscribed by the list handler; zones of an opened project
                // already exist and are subscribed here.
                Project.Data.FeedingZones.ItemsChanged += HandleProjectFeedingZonesItemsChanged;
                foreach (var zone in Project.Data.FeedingZones.Filter<FeedingZone>())
                {
                    zone.VolumeShareProperty.PropertyChanged += HandleFeedingZoneVolumeFractionPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Shows the dialog
        /// </summary>
        public void FindVolume() =>
            Ixbera.Base.Async.Coroutine.Run(FindVolumeRoutine, nameof(FindVolumeRoutine));

        /// <summary>
        /// Creates a new feeding zone at the current 3d cursor position.
        /// </summary>
        public void Create() => Design.FeedingZone.Create(Project).Position = Project.Workspace.Locator.Position;

        /// <summary>
        /// Removes the marked feeding zones
        /// </summary>
        public void Remove()
        {
            // Marked zones are gathered first so that removal does not change the list while it is
            // being enumerated. The typed loop variable casts every entry, so an entry that is not
            // a FeedingZone would throw InvalidCastException.
            List<FeedingZone> markedZones = new List<FeedingZone>();
            foreach (FeedingZone it in Project.Data.FeedingZones)
            {
                if (it.Marked)
                {
                    markedZones.Add(it);
                }
            }

            if (markedZones.Count == 0)
            {
                return;
            }

            foreach (var it in markedZones)
            {
                // The zone leaves the project list before Destroy is called. A Remove action from
                // the list lets HandleProjectFeedingZonesItemsChanged drop the zone's volume share
                // subscription.
                Project.Data.FeedingZones.Remove(it);
                it.Destroy();
            }
        }

        /// <summary>
        /// Clears the list of all feeding zones
        /// </summary>
        public void Clear()
        {
            // The query casts every entry to FeedingZone and copies them into a new list, so
            // removing from the project list below does not disturb this loop.
            var zones = new List<FeedingZone>(from FeedingZone zone in Project.Data.FeedingZones select zone);
            if (zones.Count == 0)
            {
                return;
            }
            foreach (var zone in zones)
            {
                Project.Data.FeedingZones.Remove(zone);
                zone.Destroy();
            }
        }

        /// <summary>
        /// Fills the list of all feeding zones with hotspots found in the normalized modulus distribution
        /// </summary>
        public void CreateFromHotspots()
        {
            // Runs as a coroutine because the routine waits on a question dialog, a task dialog
            // and possibly failure dialogs.
            Ixbera.Base.Async.Coroutine.Run(CreateFromHotspotsRoutine, nameof(CreateFromHotspotsRoutine));
        }

        /// <summary>
        /// Updates the modulus value of all feeding zones from the modulus solution
        /// </summary>
        public void FetchModulus()
        {
            // Runs as a coroutine so that the failure dialog can be awaited when no ready modulus
            // solution is set.
            Ixbera.Base.Async.Coroutine.Run(FetchModulusRoutine, nameof(FetchModulusRoutine));
        }

        /// <summary>
        /// Auto assignes the next feeder to each feeding zone
        /// </summary>
        public void AutoAssignFeeders()
        {
            // The query selects subdomains that are Feeder or FeederVolume. It is lazy, so it is
            // evaluated again for every zone in the loop below.
            var feeders = Project.Data.Subdomains
                .Where(s => s is Feeder || s is FeederVolume)
                .Select(s => s as Subdomain);

            // For each zone, the feeder with the smallest Function.Distance between positions
            // wins. The strict less-than keeps the first of equally distant feeders; for example,
            // distances 40 then 25 pick the second. With no feeders, the zone's Feeder is set to
            // null.
            foreach (var zone in Project.Data.FeedingZones.Filter<FeedingZone>())
            {
                Subdomain nearestFeeder = null;
                var minDist = double.MaxValue;

                foreach (var feeder in feeders)
                {
                    var dist = Function.Distance(zone.Position, feeder.Position);
                    if (dist < minDist)
                    {
                        nearestFeeder = feeder;
                        minDist = dist;
                    }
                }

                zone.Feeder = nearestFeeder;
            }
        }

        /// <summary>
        /// Ajusts the modulus of all feeders to the required values.
        /// </summary>
        public void AdjustFeederModulus()
        {
            // For each Feeder, PartModulus becomes the largest LocalModulus among the zones
            // assigned to it; zones holding 1.2 and 1.5 give 1.5. Starting at 0 means a feeder
            // with no zones gets 0. FeederVolume entries from FindFeeders are skipped by the type
            // test.
            foreach (var subdomain in FindFeeders())
            {
                if (subdomain is Feeder feeder)
                {
                    var minFeedingZoneModulus = 0.0;

                    foreach (var obj in Project.Data.FeedingZones)
                    {
                        if (obj is FeedingZone feedingZone && feedingZone.Feeder == feeder)
                        {
                            minFeedingZoneModulus = Function.Max(minFeedingZoneModulus, feedingZone.LocalModulus);
                        }
                    }
                    feeder.PartModulus = minFeedingZoneModulus;
                }
            }
        }

        /// <summary>
        /// Marks all feeding zones
        /// </summary>
        public void MarkAll()
        {
            // This loop and the mark and show loops below cast every entry directly to
            // FeedingZone, so they rely on the list holding only feeding zones.
            foreach (var obj in Project.Data.FeedingZones)
            {
                ((FeedingZone)obj).Marked = true;
            }
        }

        /// <summary>
		/// Unmarks all feeding zones
		/// </summary>
		public void MarkNone()
        {
            foreach (var obj in Project.Data.FeedingZones)
            {
                ((FeedingZone)obj).Marked = false;
            }
        }

        /// <summary>
        /// Makes all feeding zones visible
        /// </summary>
        public void ShowAll()
        {
            foreach (var obj in Project.Data.FeedingZones)
            {
                ((FeedingZone)obj).Visible = true;
            }
        }

        /// <summary>
        /// Makes all feeding zones invisible
        /// </summary>
        public void ShowNone()
        {
            foreach (var obj in Project.Data.FeedingZones)
            {
                ((FeedingZone)obj).Visible = false;
            }
        }

        /// <summary>
		/// Sorts the feeding zones ascending by their name
		/// </summary>
		public void SortAscending()
        {
            // LINQ orderby is stable, so zones with equal names keep their current relative order.
            // The list is emptied and refilled in the new order, and each re-add is an Insert that
            // HandleProjectFeedingZonesItemsChanged answers by subscribing.
            List<IEntity> orderedEntries = (from x in Project.Data.FeedingZones orderby x.Name select x).ToList();
            Project.Data.FeedingZones.Clear();
            foreach (var entry in orderedEntries)
            {
                Project.Data.FeedingZones.Add(entry);
            }
        }

        /// <summary>
        /// Sorts the feeding zones descending by their name
        /// </summary>
        public void SortDescending()
        {
            // Same rebuild as SortAscending with the order reversed; equal names still keep their
            // relative order.
            List<IEntity> orderedEntries = (from x in Project.Data.FeedingZones orderby x.Name descending select x).ToList();
            Project.Data.FeedingZones.Clear();
            foreach (var entry in orderedEntries)
            {
                Project.Data.FeedingZones.Add(entry);
            }
        }

        /// <summary>
        /// Determines the volume of a part candidate
        /// </summary>
        /// <returns>The part volume.</returns>
        private double FindPartVolume()
        {
            // Walks every Origin in the layout tree and keeps instances that are CastPart with
            // non-null Data. It adds each part's model mesh solid volume, and a part without a
            // mesh adds 0. For example, parts of 1,200,000 and 800,000 sum to 2,000,000 before the
            // background loop scales the result.
            var volume = 0.0;
            Project.Data.LayoutRoot.Subtree
                .OfType<Origin>()
                .Select(x => x.Instance)
                .OfType<CastPart>()
                .Where(x => x.Data != null)
                .ToList().ForEach(x => volume += x.Model.Mesh?.SolidVolume ?? 0.0);
            return volume;
        }

        /// <summary>
        /// Gets all feeders contained in the project
        /// </summary>
        /// <returns>list with all feeders</returns>
        private IEnumerable<Subdomain> FindFeeders() => Project.Data.Subdomains.
                Where(s => s is Feeder || s is FeederVolume).
                OfType<Subdomain>();

        /// <summary>
        /// Lets the user pick models. A canceled dialog leaves CastingVolume unchanged, and a null
        /// selection gives 0. The sum is stored without the 1/1000 factor, and the background loop
        /// recomputes CastingVolume from FindPartVolume on its next pass.
        /// </summary>
        private IEnumerator FindVolumeRoutine(ICoroutineExecution execution)
        {
            DialogSelectEntity dialog = new DialogSelectEntity(Project.Data.Models, true);
            yield return dialog.Begin();

            if (dialog.Canceled == false)
            {
                double volume = 0.0;

                if (dialog.Selection != null)
                {
                    foreach (var entity in dialog.Selection)
                    {
                        // Only Model entries count. Each one needs Data and Mesh present, because
                        // the access has no null checks.
                        if (entity is Model model)
                        {
                            volume += model.Data.Mesh.SolidVolume;
                        }
                    }
                }

                CastingVolume = volume;
            }
        }

        private IEnumerator CreateFromHotspotsRoutine(ICoroutineExecution execution)
        {
            // The confirmation appears only when zones already exist. Any Choice other than true
            // ends the routine with the list untouched.
            if (Project.Data.FeedingZones.Count > 0)
            {
                DialogQuestion questionClearFeedingZones = new DialogQuestion(
                    "The existing list of feeding zones will be cleared.\n Do you want to continue?",
                    QuestionPhrasingType.YesNo);
                yield return questionClearFeedingZones.Begin();
                if (questionClearFeedingZones.Choice != true)
                {
                    yield break;
                }
            }

            // Clearing happens before the modulus check. When no ready modulus solution is set,
            // the list is therefore already empty by the time the failure dialog shows.
            Clear();

            if (ModulusSolution == null || ModulusSolution.State != SolutionState.Ready)
            {
                DialogFailure dialogFailure = new DialogFailure("A valid modulus solution is required for this operation.");
                yield return dialogFailure.Begin();
                yield break;
            }

            // The hotspot query below is lazy and is enumerated only when hotspots are handed to
            // the computation. It picks annotations named exactly "Hotspot" and converts their
            // world positions to grid coordinates of this modulus field.
            IDenseScalarField<double> fieldModulus = ModulusSolution.Field;

            // Setup a list with all normalized hotspot positions
            var candidateLocationsGrid =
                from x in
                    from x in Project.Data.Annotations.Filter<Annotation>() where x.Name == "Hotspot" select x
                select fieldModulus.WorldToGrid(x.Position);

            // Collects the ids of cast parts in the layout whose Domain is the project's default
            // casting domain; each id is passed to the computation below.
            var cPIds =
                from x in
                    from x in
                        from x in Project.Data.LayoutRoot.Filter<Origin>() select x.Instance
                    where x is CastPart select x as CastPart
                where x.Domain == Project.Data.DefaultCastingDomain select x.Id;

            // The computation receives the modulus field, the analysis subdomain field, the cast
            // part ids and the hotspot grid positions, all before StartComputation.
            var computation = Application.Instance.ComputationModule.CreateFeedingZoneComputation();
            computation.FieldModulus = ModulusSolution.Field;
            computation.FieldSubdomains = Project.Data.Analysis.Subdomains; // in the subdomains field are also feeders, and also air
            foreach (var id in cPIds)
            {
                computation.AddCastPartId(id);
            }

            foreach (var pos in candidateLocationsGrid)
            {
                computation.AddHotspot(pos);
            }

            // Start the computation async
            ITask task = computation.StartComputation();

            // The task dialog is awaited until it ends. On any result other than Success the
            // routine stops; the error dialog appears only when the computation reports a
            // non-empty LastError.
            var dlg = new DialogTask(task);
            yield return dlg.Begin();

            if (task.Result != TaskResult.Success)
            {
                if (!string.IsNullOrEmpty(computation.LastError))
                {
                    DialogFailure dialogFailure = new DialogFailure(computation.LastError);
                    yield return dialogFailure.Begin();
                }
                yield break;
            }

            // This walks the annotations in the same order as the hotspot query that fed the
            // computation, counting only hotspots so the index stays aligned with each hotspot's volume.
            ulong hotspotIndex = 0;
            // The index is a ulong, matching the index type handed to GetFeedingZoneVolume.
            for (ulong i = 0; i < Project.Data.Annotations.Count; i++)
            {
                if (Project.Data.Annotations[i] is Annotation annotation && annotation.Name == "Hotspot")
                {
                    // The modulus is sampled at the annotation's world position; a null field
                    // yields 0.
                    var modulus = ModulusSolution.Field?[annotation.Position] ?? 0.0;

                    // Each hotspot becomes a zone at its annotation's position. Its share is the
                    // computed zone volume as a percentage of CastPartVolume, so a zone volume of
                    // 300 against 1200 gives 25.
                    var ff = FeedingZone.Create(Project);
                    ff.Position = annotation.Position;
                    ff.LocalModulus = modulus;
                    // The hotspot index is passed to the computation, so the zone volumes
                    // must follow the same annotation order used when the hotspots were added
                    // above; the annotation list must not change between adding hotspots and
                    // reading the results.
                    ff.VolumeShare = 100.0 * computation.GetFeedingZoneVolume(hotspotIndex) / computation.CastPartVolume;
                    hotspotIndex++;
                }
            }
        }

        /// <summary>
        /// Uses the same readiness check as hotspot creation. Afterwards every FeedingZone gets a
        /// LocalModulus sampled from the field at its position, or 0 when the field is null.
        /// </summary>
        private IEnumerator FetchModulusRoutine(ICoroutineExecution execution)
        {
            if (ModulusSolution == null || ModulusSolution.State != SolutionState.Ready)
            {
                DialogFailure dialogFailure = new DialogFailure("A valid modulus solution is required for this operation.");
                yield return dialogFailure.Begin();
                yield break;
            }

            foreach (var obj in Project.Data.FeedingZones)
            {
                if (obj is FeedingZone feedingZone)
                {
                    var result = ModulusSolution.Field?[feedingZone.Position] ?? 0.0;
                    feedingZone.LocalModulus = result;
                }
            }
        }

        /// <summary>
        /// Loops forever with a 500 ms wait at the end of each pass. Each pass recomputes, in
        /// order, material values, casting volume, shrinkage, total and per-zone deficits, feeder
        /// compensation and the sum message, and later steps read values written earlier in the
        /// same pass.
        /// </summary>
        private IEnumerator BackgroundUpdaterRoutine(ICoroutineExecution execution)
        {
            // Refresh the casting material
            while (true)
            {
                // Values are taken only when the default casting domain is an IDomain whose
                // material is an ICastingMaterial. Otherwise all three reset, so the later steps
                // see no material.
                if (Project.Data.DefaultCastingDomain is IDomain domain && domain.Material is ICastingMaterial castingMaterial)
                {
                    CastingMaterial = castingMaterial;
                    InitialTemperature = domain.InitialTemperature;
                    SolidusTemperature = castingMaterial.SolidusTemperature;
                }
                else
                {
                    CastingMaterial = null;
                    InitialTemperature = 0.0;
                    SolidusTemperature = 0.0;
                }

                // The factor 1/1000 scales mesh volumes into the value shown with the cm³ unit;
                // for example, 2,000,000 becomes 2000. It is reused for FeederVolume meshes below.
                var conversionFactor = 1.0 / 1000.0;

                CastingVolume = FindPartVolume() * conversionFactor;

                if (AutoComputeShrinkage && CastingMaterial != null)
                {
                    // Shrinkage is one minus the ratio of densities read from the curve at the
                    // initial and solidus temperatures. For example, 7.00 and 7.35 give 1 − 0.952
                    // ≈ 0.0476, stored as 4.76 percent. The explicit cast throws
                    // InvalidCastException if the density object is not an ICurveReal.
                    var volumeDensityPlot = (ICurveReal)CastingMaterial.VolumetricMassDensity;
                    double volumeDensityInitial = volumeDensityPlot.Evaluate(InitialTemperature);
                    double volumeDensitySolidus = volumeDensityPlot.Evaluate(SolidusTemperature);
                    double sf = 1.0 - volumeDensityInitial / volumeDensitySolidus;
                    ExpectedShrinkage = sf * 100.0;
                }
                else if (AutoComputeShrinkage && CastingMaterial == null)
                {
                    // With auto computation on and no material, shrinkage is 0. With auto
                    // computation off, neither branch runs and the entered value stays.
                    ExpectedShrinkage = 0.0;
                }

                // Volume of all theoretical feeders
                VolumeDeficit = ExpectedShrinkage * 0.01 * CastingVolume;

                // Normalize volume fractions
                double totalVolumeShare = 0.0;

                // Example for this and the next loop: 5 percent shrinkage on 2000 cm³ gives a
                // total deficit of 100. A zone with a 25 percent share gets a PartialVolume of 500
                // here and a VolumeDeficit of 25 next. The shares are also summed here for the
                // message check.
                foreach (var item in Project.Data.FeedingZones)
                {
                    if (item is FeedingZone feedingZone)
                    {
                        totalVolumeShare += feedingZone.VolumeShare;
                        feedingZone.PartialVolume = CastingVolume * feedingZone.VolumeShare / 100.0;
                    }
                }

                // This separate loop reads the PartialVolume written by the loop above.
                foreach (var item in Project.Data.FeedingZones)
                {
                    if (item is FeedingZone feedingZone)
                    {
                        feedingZone.VolumeDeficit = feedingZone.PartialVolume * (ExpectedShrinkage * 0.01);
                    }
                }

                // FindFeeders is re-queried on each pass, so feeders added or removed take effect
                // on the next pass.
                var feeders = FindFeeders();
                // sf1 scales each deficit up by the shrinkage once more; for example, 5 percent
                // gives 1.05.
                var sf1 = 1.0 + ExpectedShrinkage * 0.01;

                // Each feeder makes two passes over its assigned zones. The first sums each zone's
                // deficit times sf1 divided by the feeder's efficiency fraction. The second sets
                // Compensation to the feeder volume as a percentage of that sum. For example,
                // deficits 40 and 60 at 5 percent shrinkage and 20 percent efficiency give 100 ×
                // 1.05 / 0.2 = 525, and a head volume of 420 gives 80 for both zones.
                foreach (var feeder in feeders)
                {
                    var totalVariableLength = 0.0;

                    // Cumulated variable length
                    foreach (var item in Project.Data.FeedingZones)
                    {
                        if (item is FeedingZone zone && zone.Feeder == feeder)
                        {
                            // Efficiency defaults to 1 for a feeder of neither type. Stored
                            // efficiencies are percentages and are scaled by 0.01.
                            var feedingEfficiency = 1.0;
                            if (feeder is Feeder regularFeeder)
                            {
                                feedingEfficiency = regularFeeder.FeedingEfficiency * 0.01;
                            }
                            else if (feeder is FeederVolume volumetricFeeder)
                            {
                                feedingEfficiency = volumetricFeeder.FeedingEfficiency * 0.01;
                            }

                            var variableLength1 = zone.VolumeDeficit * sf1 / feedingEfficiency;
                            totalVariableLength += variableLength1;
                        }
                    }

                    // Find compensation
                    foreach (var item in Project.Data.FeedingZones)
                    {
                        if (item is FeedingZone zone && zone.Feeder == feeder)
                        {
                            double feederVolume = 0.0;

                            // A regular feeder uses HeadVolume as is, while a volumetric feeder's
                            // mesh volume gets the same 1/1000 factor as the casting volume.
                            if (feeder is Feeder regularFeeder)
                            {
                                feederVolume = regularFeeder.HeadVolume;
                            }
                            else if (feeder is FeederVolume volumetricFeeder)
                            {
                                feederVolume = volumetricFeeder.Data.Mesh.SolidVolume * conversionFactor;
                            }

                            // Every zone of one feeder receives the same percentage, since both
                            // the feeder volume and the sum are per feeder. Zones whose feeder is
                            // not returned by FindFeeders keep their previous Compensation.
                            zone.Compensation = 100.0 * feederVolume / totalVariableLength;
                        }
                    }
                }

                // Find the message
                if (totalVolumeShare < 99.9)
                {
                    // The sum is checked with a tolerance of 0.1 percentage points on each side of
                    // 100, so 99.95 counts as complete. The tint follows the same three cases.
                    Message = "Note: The volume fractions of all zones add up to less than 100 %.";
                    MessageProperty.Tint = new Color(160, 128, 96);
                }
                else if (totalVolumeShare > 100.1)
                {
                    Message = "Note: The volume fractions of all zones add up to more than 100 %.";
                    MessageProperty.Tint = new Color(192, 96, 96);
                }
                else
                {
                    Message = "The volume fractions of all zones add up to 100 %.";
                    MessageProperty.Tint = new Color(96, 160, 96);
                }

                // Make this a regular job
                yield return Ixbera.Base.Async.Coroutine.Wait(500);
            }
        }

        /// <summary>
        /// Opening and closing the menu need no action in this panel.
        /// </summary>
        public void OnShowMenu()
        { }

        public void OnHideMenu()
        { }
        /// <summary>
        /// Runs on every PropertyChanged of a zone's volume share but acts only when the Focused
        /// state changes. The sender's share is held fixed only once its field is no longer
        /// focused, and the other zones are then scaled so that all shares add up to 100. For
        /// example, an edited 60 with others at 30 and 20 gives a normalizer of 40 and an unfocused
        /// sum of 50, so the others become 24 and 16.
        /// </summary>
        private void HandleFeedingZoneVolumeFractionPropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Focused")
            {
                double focusedSum = 0.0;
                double unfocusedSum = 0.0;
                double weigths = 0.0;

                foreach (var item in Project.Data.FeedingZones)
                {
                    if (item is FeedingZone zone)
                    {
                        if (zone.VolumeShareProperty == sender && !zone.VolumeShareProperty.Focused)
                        {
                            focusedSum = zone.VolumeShare;
                        }
                        else
                        {
                            unfocusedSum += zone.VolumeShare;
                            weigths += 1.0;
                        }
                    }
                }

                var normalizer = 100.0 - focusedSum;
                foreach (var item in Project.Data.FeedingZones)
                {
                    if (item is FeedingZone zone)
                    {
                        if (zone.VolumeShareProperty != sender)
                        {
                            // When the other zones all hold 0, the remainder is split evenly by
                            // their count. When the edited zone takes the full 100, the others
                            // drop to 0. Otherwise each zone keeps its proportion of the
                            // remainder.
                            if (unfocusedSum == 0.0)
                            {
                                zone.VolumeShare = normalizer / weigths;
                            }
                            else if (normalizer == 0.0)
                            {
                                zone.VolumeShare = 0.0;
                            }
                            else
                            {
                                zone.VolumeShare = zone.VolumeShare / unfocusedSum * normalizer;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Keeps the rebalancing subscription paired with list membership: inserts subscribe and
        /// removals unsubscribe. Other actions, and items that are not feeding zones, are ignored.
        /// </summary>
        private void HandleProjectFeedingZonesItemsChanged(object sender, ListItemsChangedArgs e)
        {
            if (e.Item is FeedingZone zone)
            {
                if (e.Action == ListItemsChangedAction.Insert)
                {
                    zone.VolumeShareProperty.PropertyChanged += HandleFeedingZoneVolumeFractionPropertyChanged;
                }
                else if (e.Action == ListItemsChangedAction.Remove)
                {
                    zone.VolumeShareProperty.PropertyChanged -= HandleFeedingZoneVolumeFractionPropertyChanged;
                }
            }
        }

        /// <summary>
        /// Shrinkage becomes editable only while auto computation is off, so the background loop
        /// and the user never write it at the same time.
        /// </summary>
        private void HandleAutoComputeShrinkageChanged(object sender, ValueChangedArgs<Logical> e)
        {
            ExpectedShrinkageProperty.Editable = !AutoComputeShrinkage;
        }
    }
}
