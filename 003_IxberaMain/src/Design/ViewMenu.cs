/*
 * Builds a "View" command menu with five toggles, each tied to a preset of a shared element-mode
 * config. Running a toggle's command writes all nine fields of its preset into the config. Each
 * config PropertyChanged triggers a check of the config against every preset field by field. The
 * check lights the toggle of the matching preset and clears the others. A config that matches no
 * preset leaves the toggles as they were.
 */
using System;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Input;
using Ixbera.Base.Text;

namespace Ixbera.Main.Design
{
    public sealed class ViewMenu : CommandMenu
    {
        /// <summary>
        /// Each of these properties only reads or writes its toggle's State and never touches the
        /// config; UpdateToggleStates sets them.
        /// </summary>
        public Boolean Bounds
        {
            get => BoundsToggle.State;
            set => BoundsToggle.State = value;
        }

        public Boolean Alignment
        {
            get => AlignmentToggle.State;
            set => AlignmentToggle.State = value;
        }

        public Boolean Layout
        {
            get => LayoutToggle.State;
            set => LayoutToggle.State = value;
        }

        public Boolean Properties
        {
            get => PropertiesToggle.State;
            set => PropertiesToggle.State = value;
        }

        public Boolean Models
        {
            get => ModelsToggle.State;
            set => ModelsToggle.State = value;
        }

        /// <summary>
        /// Shared with the caller; the menu subscribes to its PropertyChanged and writes its fields
        /// from the presets.
        /// </summary>
        private ElementModeConfig Config { get; }

        public ICommandToggle BoundsToggle { get; }
        public ICommandToggle AlignmentToggle { get; }
        public ICommandToggle LayoutToggle { get; }
        public ICommandToggle PropertiesToggle { get; }
        public ICommandToggle ModelsToggle { get; }

        //
        // Preconfigurations
        //

        public void ShowBounds()
        {
            // Only bounds are enabled; constraints and models are disabled and all other kinds
            // hidden. Every preset writes all nine fields, so the result never depends on the
            // previous preset.
            Config.Bounds = ElementMode.Enabled;
            Config.Constraints = ElementMode.Disabled;
            Config.Compounds = ElementMode.Hidden;
            Config.Origins = ElementMode.Hidden;
            Config.Vertices = ElementMode.Hidden;
            Config.Edges = ElementMode.Hidden;
            Config.Profiles = ElementMode.Hidden;
            Config.Sketches = ElementMode.Hidden;
            Config.Models = ElementMode.Disabled;
        }

        public void ShowAlignment()
        {
            // Constraints, compounds, origins and vertices are enabled, edges disabled, the rest
            // hidden.
            Config.Bounds = ElementMode.Disabled;
            Config.Constraints = ElementMode.Enabled;
            Config.Compounds = ElementMode.Enabled;
            Config.Origins = ElementMode.Enabled;
            Config.Vertices = ElementMode.Enabled;
            Config.Edges = ElementMode.Disabled;
            Config.Profiles = ElementMode.Hidden;
            Config.Sketches = ElementMode.Hidden;
            Config.Models = ElementMode.Hidden;
        }

        public void ShowLayout()
        {
            // Compounds, origins, vertices and edges are enabled, bounds, constraints and sketches
            // disabled, profiles and models hidden.
            Config.Bounds = ElementMode.Disabled;
            Config.Constraints = ElementMode.Disabled;
            Config.Compounds = ElementMode.Enabled;
            Config.Origins = ElementMode.Enabled;
            Config.Vertices = ElementMode.Enabled;
            Config.Edges = ElementMode.Enabled;
            Config.Profiles = ElementMode.Hidden;
            Config.Sketches = ElementMode.Disabled;
            Config.Models = ElementMode.Hidden;
        }

        public void ShowProperties()
        {
            // Only profiles and sketches are enabled; bounds are disabled and the rest hidden.
            Config.Bounds = ElementMode.Disabled;
            Config.Constraints = ElementMode.Hidden;
            Config.Compounds = ElementMode.Hidden;
            Config.Origins = ElementMode.Hidden;
            Config.Vertices = ElementMode.Hidden;
            Config.Edges = ElementMode.Hidden;
            Config.Profiles = ElementMode.Enabled;
            Config.Sketches = ElementMode.Enabled;
            Config.Models = ElementMode.Hidden;
        }

        public void ShowModels()
        {
            // Everything but models is hidden, making this the only preset that hides bounds.
            Config.Bounds = ElementMode.Hidden;
            Config.Constraints = ElementMode.Hidden;
            Config.Compounds = ElementMode.Hidden;
            Config.Origins = ElementMode.Hidden;
            Config.Vertices = ElementMode.Hidden;
            Config.Edges = ElementMode.Hidden;
            Config.Profiles = ElementMode.Hidden;
            Config.Sketches = ElementMode.Hidden;
            Config.Models = ElementMode.Enabled;
        }

        //
        // Internal
        //

        private void UpdateToggleStates()
        {
            // Each condition repeats one Show preset field for field, so a change to a preset
            // needs the same change here or its toggle will not light. A matching branch sets
            // exactly one toggle true, and with no final else any other mix of modes keeps the
            // previous toggle states.
            if (Config.Bounds == ElementMode.Enabled && Config.Constraints == ElementMode.Disabled && Config.Compounds == ElementMode.Hidden && Config.Origins == ElementMode.Hidden && Config.Vertices == ElementMode.Hidden && Config.Edges == ElementMode.Hidden && Config.Profiles == ElementMode.Hidden && Config.Sketches == ElementMode.Hidden && Config.Models == ElementMode.Disabled)
            {
                Bounds = true;
                Alignment = false;
                Layout = false;
                Properties = false;
                Models = false;
            }
            else if (Config.Bounds == ElementMode.Disabled && Config.Constraints == ElementMode.Enabled && Config.Compounds == ElementMode.Enabled && Config.Origins == ElementMode.Enabled && Config.Vertices == ElementMode.Enabled && Config.Edges == ElementMode.Disabled && Config.Profiles == ElementMode.Hidden && Config.Sketches == ElementMode.Hidden && Config.Models == ElementMode.Hidden)
            {
                Bounds = false;
                Alignment = true;
                Layout = false;
                Properties = false;
                Models = false;
            }
            else if (Config.Bounds == ElementMode.Disabled && Config.Constraints == ElementMode.Disabled && Config.Compounds == ElementMode.Enabled && Config.Origins == ElementMode.Enabled && Config.Vertices == ElementMode.Enabled && Config.Edges == ElementMode.Enabled && Config.Profiles == ElementMode.Hidden && Config.Sketches == ElementMode.Disabled && Config.Models == ElementMode.Hidden)
            {
                Bounds = false;
                Alignment = false;
                Layout = true;
                Properties = false;
                Models = false;
            }
            else if (Config.Bounds == ElementMode.Disabled && Config.Constraints == ElementMode.Hidden && Config.Compounds == ElementMode.Hidden && Config.Origins == ElementMode.Hidden && Config.Vertices == ElementMode.Hidden && Config.Edges == ElementMode.Hidden && Config.Profiles == ElementMode.Enabled && Config.Sketches == ElementMode.Enabled && Config.Models == ElementMode.Hidden)
            {
                Bounds = false;
                Alignment = false;
                Layout = false;
                Properties = true;
                Models = false;
            }
            else if (Config.Bounds == ElementMode.Hidden && Config.Constraints == ElementMode.Hidden && Config.Compounds == ElementMode.Hidden && Config.Origins == ElementMode.Hidden && Config.Vertices == ElementMode.Hidden && Config.Edges == ElementMode.Hidden && Config.Profiles == ElementMode.Hidden && Config.Sketches == ElementMode.Hidden && Config.Models == ElementMode.Enabled)
            {
                Bounds = false;
                Alignment = false;
                Layout = false;
                Properties = false;
                Models = true;
            }
        }

        /// <summary>
        /// The changed property's name is ignored; any change re-runs the full comparison.
        /// </summary>
        private void HandleConfigPropertyChanged(Object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            UpdateToggleStates();
        }

        public ViewMenu(ElementModeConfig config)
        {
            Caption = "View";

            // A null config throws before any toggle is built or subscribed.
            Config = config ?? throw new ArgumentNullException(nameof(config));

            // Components

            BoundsToggle = new CommandToggle()
            {
                Caption = Format.Caption("Bounds"),
                Description = "Adjusts the view settings so that the bounding box can be edited.",
                Glyph = GlyphType.EditorBounds,
                Hotkey = new Hotkey("B"),
                Action = new CommandAction(ShowBounds)
            };

            AddCommand(BoundsToggle);

            AlignmentToggle = new CommandToggle()
            {
                Caption = Format.Caption("Alignment"),
                Description = "Adjusts the view settings so that constraints and vertices can be edited.",
                Glyph = GlyphType.DesignEditorConstraints,
                Hotkey = new Hotkey("A"),
                Action = new CommandAction(ShowAlignment)
            };

            AddCommand(AlignmentToggle);

            LayoutToggle = new CommandToggle()
            {
                Caption = Format.Caption("Layout"),
                Description = "Adjusts the view settings so that the layout can be edited.",
                Glyph = GlyphType.DesignEditorLayout,
                Hotkey = new Hotkey("L"),
                Action = new CommandAction(ShowLayout)
            };

            AddCommand(LayoutToggle);

            PropertiesToggle = new CommandToggle()
            {
                Caption = Format.Caption("Properties"),
                Description = "Adjusts the view settings so that components and profiles can be edited.",
                Glyph = GlyphType.DesignEditorProperties,
                Hotkey = new Hotkey("P"),
                Action = new CommandAction(ShowProperties)
            };

            AddCommand(PropertiesToggle);

            ModelsToggle = new CommandToggle()
            {
                Caption = Format.Caption("Models"),
                Description = "Adjusts the view settings so that the final 3D models are visible.",
                Glyph = GlyphType.EntityModel,
                Hotkey = new Hotkey("M"),
                Action = new CommandAction(ShowModels)
            };

            AddCommand(ModelsToggle);

            // Events

            config.PropertyChanged += HandleConfigPropertyChanged;

            // Syncs the toggles with the config as it stands at construction, since the handler
            // only reacts to later changes.
            UpdateToggleStates();
        }
    }
}
