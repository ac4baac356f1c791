/*
 * Builds the Layout toolbar menu. The constructor creates sixteen commands against the given
 * project's layout, adds each to the menu in the order shown, and keeps each in a read-only
 * property. Every command has a caption, description, glyph and action; thirteen also carry a
 * RenderIcon, and nine set Requirements to 2. The class holds no other state, and its toolbar show
 * and hide hooks do nothing.
 */
using System.Windows.Input;

//
// LayoutView
//
namespace Ixbera.Main.Design
{
    public sealed class LayoutToolMenu : Ixbera.Base.Binding.CommandMenu, IToolBarMenu
    {
        /// <summary>
        /// Ixbera's ICommand is named in full here and below because the System.Windows.Input using
        /// would otherwise supply its own ICommand. This command runs project.Layout.Compound under
        /// the caption Compound, and its description comes from the Strings resources, like those
        /// of the next two.
        /// </summary>
        public Ixbera.Base.Binding.ICommand GroupCommand { get; }
        /// <summary>
        /// Runs project.Layout.Decompound. Together with Group and MoveIntoCompound, it is one of
        /// the three commands with no RenderIcon and no Requirements.
        /// </summary>
        public Ixbera.Base.Binding.ICommand UngroupCommand { get; }
        /// <summary>
        /// Runs project.Layout.MoveIntoCompound, shown with the DesignMergeIntoActive glyph.
        /// </summary>
        public Ixbera.Base.Binding.ICommand MoveIntoCompoundCommand { get; }
        /// <summary>
        /// CreatePlane, CreateLine and CreatePoint each run the layout method of the same name, set
        /// Requirements to 2 and use a RenderIcon named like their glyph.
        /// </summary>
        public Ixbera.Base.Binding.ICommand CreatePlaneCommand { get; }
        public Ixbera.Base.Binding.ICommand CreateLineCommand { get; }
        public Ixbera.Base.Binding.ICommand CreatePointCommand { get; }
        /// <summary>
        /// Runs project.Layout.CreateOrigin. Unlike the constraint and graph commands around it, it
        /// leaves Requirements unset.
        /// </summary>
        public Ixbera.Base.Binding.ICommand CreateOriginCommand { get; }
        /// <summary>
        /// CreateVertex, CreateEdge, ExtendGraph and SplitEdge act on the layout graph through the
        /// layout method of the same name, and all four set Requirements to 2.
        /// </summary>
        public Ixbera.Base.Binding.ICommand CreateVertexCommand { get; }
        /// <summary>
        /// Which vertices get connected is decided inside project.Layout.CreateEdge; the command
        /// only passes no arguments.
        /// </summary>
        public Ixbera.Base.Binding.ICommand CreateEdgeCommand { get; }
        public Ixbera.Base.Binding.ICommand ExtendGraphCommand { get; }
        public Ixbera.Base.Binding.ICommand SplitEdgeCommand { get; }
        /// <summary>
        /// BindConstraints and UnbindConstraints run the matching layout methods, both with
        /// Requirements 2. Which vertices and constraints they act on is decided inside those
        /// methods.
        /// </summary>
        public Ixbera.Base.Binding.ICommand BindConstraintsCommand { get; }
        public Ixbera.Base.Binding.ICommand UnbindConstraintsCommand { get; }
        /// <summary>
        /// Runs project.Layout.Duplicate with a RenderIcon and no Requirements.
        /// </summary>
        public Ixbera.Base.Binding.ICommand DuplicateCommand { get; }
        /// <summary>
        /// Runs project.Layout.GroupEdit; like Duplicate, it has a RenderIcon but no Requirements.
        /// </summary>
        public Ixbera.Base.Binding.ICommand GroupEditCommand { get; }
        /// <summary>
        /// Unlike the others, this action is a lambda: RemoveElements takes an argument and
        /// CommandAction takes none, so the call is wrapped. It passes null instead of an element
        /// list, whereas LayoutElement.Remove passes a one-element array. The lambda also reads
        /// project.Layout each time it runs, while the method-group actions above stay bound to the
        /// Layout instance present when the menu was built.
        /// </summary>
        public Ixbera.Base.Binding.ICommand RemoveEntityCommand { get; }

        //
        // IToolBarMenu Implementation
        //

        public void OnShowToolBar()
        {
        }
        public void OnHideToolBar()
        {
        }

        /// <summary>
        /// The project is used only to bind actions. Each method-group action evaluates
        /// project.Layout once, here, so a null Layout throws during construction.
        /// </summary>
        public LayoutToolMenu(Project project)
        {
            // The menu caption is the plain string Layout, while each command caption goes through
            // Format.Caption.
            Caption = "Layout";

            // Group
            AddCommand(GroupCommand = new Ixbera.Base.Binding.Command()
            {
                Caption = Base.Text.Format.Caption("Compound"),
                Description = Base.Text.Strings.LAYOUT_GROUP,
                Glyph = Base.Binding.GlyphType.DesignGroup,
                Action = new Ixbera.Base.Binding.CommandAction(project.Layout.Compound)
            });

            // Ungroup
            AddCommand(UngroupCommand = new Ixbera.Base.Binding.Command()
            {
                Caption = Base.Text.Format.Caption("Decompound"),
                Description = Base.Text.Strings.LAYOUT_UNGROUP,
                Glyph = Base.Binding.GlyphType.DesignUngroup,
                Action = new Ixbera.Base.Binding.CommandAction(project.Layout.Decompound)
            });

            // MoveIntoCompound
            AddCommand(MoveIntoCompoundCommand = new Ixbera.Base.Binding.Command()
            {
                Caption = Base.Text.Format.Caption("MoveIntoCompound"),
                Description = Base.Text.Strings.LAYOUT_MOVEINTOCOMPOUND,
                Glyph = Base.Binding.GlyphType.DesignMergeIntoActive,
                Action = new Ixbera.Base.Binding.CommandAction(project.Layout.MoveIntoCompound)
            });

            // CreatePlane
            AddCommand(CreatePlaneCommand = new Ixbera.Base.Binding.Command()
            {
                Caption = Base.Text.Format.Caption("CreatePlane"),
                Description = "Creates a planar constraint.",
                Glyph = Base.Binding.GlyphType.DesignConstraintPlane,
                Icon = new Binding.RenderIcon("DesignConstraintPlane"),
                Action = new Ixbera.Base.Binding.CommandAction(project.Layout.CreatePlane),
                Requirements = 2
            });

            // CreateLine
            AddCommand(CreateLineCommand = new Ixbera.Base.Binding.Command()
            {
                Caption = Base.Text.Format.Caption("CreateLine"),
                Description = "Creates a linear constraint.",
                Glyph = Base.Binding.GlyphType.DesignConstraintLine,
                Icon = new Binding.RenderIcon("DesignConstraintLine"),
                Action = new Ixbera.Base.Binding.CommandAction(project.Layout.CreateLine),
                Requirements = 2
            });

            // CreatePoint
            AddCommand(CreatePointCommand = new Ixbera.Base.Binding.Command()
            {
                Caption = Base.Text.Format.Caption("CreatePoint"),
                Description = "Creates a fixed point constraint.",
                Glyph = Base.Binding.GlyphType.DesignConstraintPoint,
                Icon = new Binding.RenderIcon("DesignConstraintPoint"),
                Action = new Ixbera.Base.Binding.CommandAction(project.Layout.CreatePoint),
                Requirements = 2
            });

            // CreateOrigin
            AddCommand(CreateOriginCommand = new Ixbera.Base.Binding.Command()
            {
                Caption = Base.Text.Format.Caption("CreateOrigin"),
                Description = "Adds a new origin to the layout.",
                Glyph = Base.Binding.GlyphType.DesignCreateOrigin,
                Icon = new Binding.RenderIcon("DesignCreateVertex"),
                Action = new Ixbera.Base.Binding.CommandAction(project.Layout.CreateOrigin)
            });

            // CreateVertex
            AddCommand(CreateVertexCommand = new Ixbera.Base.Binding.Command()
            {
                Caption = Base.Text.Format.Caption("CreateVertex"),
                Description = "Adds a new vertex to the layout.",
                Glyph = Base.Binding.GlyphType.DesignCreateVertex,
                Icon = new Binding.RenderIcon("DesignCreateVertex"),
                Action = new Ixbera.Base.Binding.CommandAction(project.Layout.CreateVertex),
                Requirements = 2
            });

            // CreateEdge
            AddCommand(CreateEdgeCommand = new Ixbera.Base.Binding.Command()
            {
                Caption = Base.Text.Format.Caption("CreateEdge"),
                Description = "Connects the selected vertices with an edge.",
                Glyph = Base.Binding.GlyphType.DesignCreateEdge,
                Icon = new Binding.RenderIcon("DesignCreateEdge"),
                Action = new Ixbera.Base.Binding.CommandAction(project.Layout.CreateEdge),
                Requirements = 2
            });

            // ExtendGraph
            AddCommand(ExtendGraphCommand = new Ixbera.Base.Binding.Command()
            {
                Caption = Base.Text.Format.Caption("ExtendGraph"),
                Description = "Extends the graph by adding a new vertex and connecting it to the selected vertex with an edge.",
                Glyph = Base.Binding.GlyphType.DesignExtendGraph,
                Icon = new Binding.RenderIcon("DesignExtendGraph"),
                Action = new Ixbera.Base.Binding.CommandAction(project.Layout.ExtendGraph),
                Requirements = 2
            });

            // SplitEdge
            AddCommand(SplitEdgeCommand = new Ixbera.Base.Binding.Command()
            {
                Caption = Base.Text.Format.Caption("SplitEdge"),
                Description = "Inserts a new vertex in the center of the selected edge.",
                Glyph = Base.Binding.GlyphType.DesignSplitEdge,
                Icon = new Binding.RenderIcon("DesignSplitEdge"),
                Action = new Ixbera.Base.Binding.CommandAction(project.Layout.SplitEdge),
                Requirements = 2
            });

            // BindConstraints
            AddCommand(BindConstraintsCommand = new Ixbera.Base.Binding.Command()
            {
                Caption = Base.Text.Format.Caption("BindConstraints"),
                Description = "Binds all selected vertices to the selected constraints.",
                Glyph = Base.Binding.GlyphType.DesignBindConstraints,
                Icon = new Binding.RenderIcon("DesignBindConstraints"),
                Action = new Ixbera.Base.Binding.CommandAction(project.Layout.BindConstraints),
                Requirements = 2
            });

            // UnbindConstraints
            AddCommand(UnbindConstraintsCommand = new Ixbera.Base.Binding.Command()
            {
                Caption = Base.Text.Format.Caption("UnbindConstraints"),
                Description = "Unbinds all selected vertices from the selected constraints.",
                Glyph = Base.Binding.GlyphType.DesignUnbindConstraints,
                Icon = new Binding.RenderIcon("DesignUnbindConstraints"),
                Action = new Ixbera.Base.Binding.CommandAction(project.Layout.UnbindConstraints),
                Requirements = 2
            });

            // Duplicate
            AddCommand(DuplicateCommand = new Ixbera.Base.Binding.Command()
            {
                Caption = Base.Text.Format.Caption("Duplicate"),
                Description = "Shows the duplication panel for the selected graph.",
                Glyph = Base.Binding.GlyphType.ItemDuplicate,
                Icon = new Binding.RenderIcon("DesignDuplicate"),
                Action = new Ixbera.Base.Binding.CommandAction(project.Layout.Duplicate)
            });

            // GroupEdit
            AddCommand(GroupEditCommand = new Ixbera.Base.Binding.Command()
            {
                Caption = Base.Text.Format.Caption("GroupEdit"),
                Description = "Shows the group editor panel for the selected entities.",
                Glyph = Base.Binding.GlyphType.DesignGroupEdit,
                Icon = new Binding.RenderIcon("DesignGroupEdit"),
                Action = new Ixbera.Base.Binding.CommandAction(project.Layout.GroupEdit)
            });

            // RemoveElements
            AddCommand(RemoveEntityCommand = new Ixbera.Base.Binding.Command()
            {
                Caption = Base.Text.Format.Caption("RemoveElements"),
                Description = "Removes the selected entities from the layout.",
                Glyph = Base.Binding.GlyphType.DesignRemoveObject,
                Icon = new Binding.RenderIcon("DesignRemoveObject"),
                Action = () => project.Layout.RemoveElements(null)
            });
        }
    }
}
