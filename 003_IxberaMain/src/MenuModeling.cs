/*
 * Builds the modeling menu: fifteen commands that create ten primitive item types and five
 * operation item types, each command bound to the method of the same name. Every action follows
 * one pattern: the item type's static Create makes a new item from the project's data and
 * workspace, the item is moved to the workspace locator's current position, and its context panel
 * is opened for editing. The constructor passes all commands to AddCommand in a fixed order. The
 * toolbar show and hide hooks do nothing, so the commands stay in place for the menu's whole
 * lifetime.
 */
using Ixbera.Base.Binding;
using Ixbera.Base.Text;

using Ixbera.Main.Binding;
using Ixbera.Main.Modeling;
using Ixbera.Main.Modeling.Primitives;
using Ixbera.Main.Modeling.Operations;


namespace Ixbera.Main
{
  /// <summary>
  /// A sealed menu that is both a CommandMenu and a toolbar menu; the project it was built for
  /// supplies each new item's data store, its workspace and its placement point.
  /// </summary>
  public sealed class MenuModeling : CommandMenu, IToolBarMenu
  {
    #region properties

    /// <summary>
    /// Private and set only in the constructor. Every action reads Data, Workspace and
    /// Workspace.Locator from it when the action runs, so an item lands where the locator is at
    /// that moment, not where it was when the menu was built.
    /// </summary>
    Project  Project   { get; }

    #endregion


    #region commands

    /// <summary>
    /// Each command property is assigned inside its own AddCommand call in the constructor, so the
    /// instance exposed here is the same object the menu registered.
    /// </summary>
    public ICommand  CubeCommand          { get; }
    public ICommand  CuboidCommand        { get; }
    public ICommand  SphereCommand        { get; }
    public ICommand  EllipsoidCommand     { get; }
    public ICommand  CylinderCommand      { get; }
    public ICommand  ConeCommand          { get; }
    public ICommand  PyramidCommand       { get; }
    public ICommand  PrismCommand         { get; }
    public ICommand  FrustumCommand       { get; }
    public ICommand  TorusCommand         { get; }

    /// <summary>
    /// The operation commands are built and placed exactly like the primitives; they differ only in
    /// that their types come from Modeling.Operations.
    /// </summary>
    public ICommand  UnionCommand         { get; }
    public ICommand  IntersectionCommand  { get; }
    public ICommand  SubtractionCommand   { get; }
    public ICommand  DifferenceCommand    { get; }
    public ICommand  DecompositionCommand { get; }

    #endregion


    #region methods

    /// <summary>
    /// Type names are written in full, as in Modeling.Primitives.Cube, because inside this class
    /// the bare name Cube refers to this method, not to the primitive type.
    /// </summary>
    public void Cube()
    {
      // Create gets both the project's data and its workspace. The returned item is used on the
      // next two lines, so a null result would throw there.
      var  item = Modeling.Primitives.Cube.Create(Project.Data, Project.Workspace);

      // Placement comes from the locator rather than a fixed point, so moving the locator before
      // running the command changes where the new cube appears.
      item.Position = Project.Workspace.Locator.Position;
      // The panel is opened last, after positioning, so it starts from the item's final placement.
      item.ShowContextPanel();
    }

    /// <summary>
    /// Same create, place and show sequence as Cube, applied to the cuboid type.
    /// </summary>
    public void Cuboid()
    {
      var  item = Modeling.Primitives.Cuboid.Create(Project.Data, Project.Workspace);

      item.Position = Project.Workspace.Locator.Position;
      item.ShowContextPanel();
    }

    /// <summary>
    /// Same sequence for the sphere type; nothing about the sphere's size is set here.
    /// </summary>
    public void Sphere()
    {
      var  item = Modeling.Primitives.Sphere.Create(Project.Data, Project.Workspace);

      item.Position = Project.Workspace.Locator.Position;
      item.ShowContextPanel();
    }

    /// <summary>
    /// Same sequence for the ellipsoid type.
    /// </summary>
    public void Ellipsoid()
    {
      var  item = Modeling.Primitives.Ellipsoid.Create(Project.Data, Project.Workspace);

      item.Position = Project.Workspace.Locator.Position;
      item.ShowContextPanel();
    }

    /// <summary>
    /// Same sequence for the cylinder type; any shape settings are left for the context panel.
    /// </summary>
    public void Cylinder()
    {
      var  item = Modeling.Primitives.Cylinder.Create(Project.Data, Project.Workspace);

      item.Position = Project.Workspace.Locator.Position;
      item.ShowContextPanel();
    }

    /// <summary>
    /// Same sequence for the cone type.
    /// </summary>
    public void Cone()
    {
      var  item = Modeling.Primitives.Cone.Create(Project.Data, Project.Workspace);

      item.Position = Project.Workspace.Locator.Position;
      item.ShowContextPanel();
    }

    /// <summary>
    /// Same sequence for the pyramid type.
    /// </summary>
    public void Pyramid()
    {
      var  item = Modeling.Primitives.Pyramid.Create(Project.Data, Project.Workspace);

      item.Position = Project.Workspace.Locator.Position;
      item.ShowContextPanel();
    }

    /// <summary>
    /// Same sequence for the prism type.
    /// </summary>
    public void Prism()
    {
      var  item = Modeling.Primitives.Prism.Create(Project.Data, Project.Workspace);

      item.Position = Project.Workspace.Locator.Position;
      item.ShowContextPanel();
    }

    /// <summary>
    /// Same sequence for the frustum type.
    /// </summary>
    public void Frustum()
    {
      var  item = Modeling.Primitives.Frustum.Create(Project.Data, Project.Workspace);

      item.Position = Project.Workspace.Locator.Position;
      item.ShowContextPanel();
    }

    /// <summary>
    /// Same sequence for the torus type, the last of the ten primitives.
    /// </summary>
    public void Torus()
    {
      var  item = Modeling.Primitives.Torus.Create(Project.Data, Project.Workspace);

      item.Position = Project.Workspace.Locator.Position;
      item.ShowContextPanel();
    }

    /// <summary>
    /// An operation item is created without any operands passed in here. Like a primitive, it is
    /// placed at the locator and left to its context panel.
    /// </summary>
    public void Union()
    {
      var  item = Modeling.Operations.Union.Create(Project.Data, Project.Workspace);

      item.Position = Project.Workspace.Locator.Position;
      item.ShowContextPanel();
    }

    /// <summary>
    /// Same sequence for the intersection operation type.
    /// </summary>
    public void Intersection()
    {
      var  item = Modeling.Operations.Intersection.Create(Project.Data, Project.Workspace);

      item.Position = Project.Workspace.Locator.Position;
      item.ShowContextPanel();
    }

    /// <summary>
    /// Same sequence for the subtraction operation type.
    /// </summary>
    public void Subtraction()
    {
      var  item = Modeling.Operations.Subtraction.Create(Project.Data, Project.Workspace);

      item.Position = Project.Workspace.Locator.Position;
      item.ShowContextPanel();
    }

    /// <summary>
    /// Same sequence for the difference operation type, which is a separate type from Subtraction.
    /// </summary>
    public void Difference()
    {
      var  item = Modeling.Operations.Difference.Create(Project.Data, Project.Workspace);

      item.Position = Project.Workspace.Locator.Position;
      item.ShowContextPanel();
    }

    /// <summary>
    /// Same sequence for the decomposition operation type.
    /// </summary>
    public void Decomposition()
    {
      var  item = Modeling.Operations.Decomposition.Create(Project.Data, Project.Workspace);

      item.Position = Project.Workspace.Locator.Position;
      item.ShowContextPanel();
    }

    #endregion


    #region IToolBar

    /// <summary>
    /// Nothing is prepared when the toolbar appears, because all commands already exist from the
    /// constructor.
    /// </summary>
    public void  OnShowToolBar()
    {

    }

    /// <summary>
    /// Nothing is released on hide either, so the same command objects are reused each time the
    /// toolbar appears again.
    /// </summary>
    public void  OnHideToolBar()
    {

    }

    #endregion


    /// <summary>
    /// Sets the name and caption, stores the project, then registers the commands. The project must
    /// be stored before any command can run, because every action reads it; a null project would
    /// make each action throw.
    /// </summary>
    public MenuModeling(Project project)
    {
      // Name repeats the class name, while Caption holds the shorter label.
      Name     = "MenuModeling";
      Caption  = "Modeling";

      Project  = project;


      // Every modeling command needs the constructive solid geometry feature (8); the actions use the project's
      // workspace and locator.
      AddCommand(CubeCommand = new Command()
                                  { Caption      = Format.Caption("Cube"),
                                    Description  = "Creates a new cube primitive.",
                                    Icon         = Modeling.Primitives.Cube.Icon,
                                    Glyph        = GlyphType.ModelingPrimitiveCube,
                                    Action       = Cube,
                                    Requirements = 8ul
                                  } );

      // Icon is read from the item type's static Icon and Glyph from a matching GlyphType member,
      // so each command's two images come from separate sources.
      AddCommand(CuboidCommand = new Command()
                                  { Caption      = Format.Caption("Cuboid"),
                                    Description  = "Creates a new cuboid primitive.",
                                    Icon         = Modeling.Primitives.Cuboid.Icon,
                                    Glyph        = GlyphType.ModelingPrimitiveCuboid,
                                    Action       = Cuboid,
                                    Requirements = 8ul
                                  } );

      // Description text follows one template: "Creates a new" plus the type and "primitive".
      AddCommand(SphereCommand = new Command()
                                  { Caption      = Format.Caption("Sphere"),
                                    Description  = "Creates a new sphere primitive.",
                                    Icon         = Modeling.Primitives.Sphere.Icon,
                                    Glyph        = GlyphType.ModelingPrimitiveSphere,
                                    Action       = Sphere,
                                    Requirements = 8ul
                                  } );

      AddCommand(EllipsoidCommand = new Command()
                                  { Caption      = Format.Caption("Ellipsoid"),
                                    Description  = "Creates a new ellipsoid primitive.",
                                    Icon         = Modeling.Primitives.Ellipsoid.Icon,
                                    Glyph        = GlyphType.ModelingPrimitiveEllipsoid,
                                    Action       = Ellipsoid,
                                    Requirements = 8ul
                                  } );


      // Every command from here on uses the same initializer shape; only the type, glyph and
      // action change.
      AddCommand(CylinderCommand = new Command()
                                   { Caption      = Format.Caption("Cylinder"),
                                     Description  = "Creates a new cylinder primitive.",
                                     Icon         = Modeling.Primitives.Cylinder.Icon,
                                     Glyph        = GlyphType.ModelingPrimitiveCylinder,
                                     Action       = Cylinder,
                                     Requirements = 8ul
                                   } );

      AddCommand(ConeCommand = new Command()
                                   { Caption      = Format.Caption("Cone"),
                                     Description  = "Creates a new cone primitive.",
                                     Icon         = Modeling.Primitives.Cone.Icon,
                                     Glyph        = GlyphType.ModelingPrimitiveCone,
                                     Action       = Cone,
                                     Requirements = 8ul
                                   } );

      AddCommand(PyramidCommand = new Command()
                                    { Caption      = Format.Caption("Pyramid"),
                                      Description  = "Creates a new pyramid primitive.",
                                      Icon         = Modeling.Primitives.Pyramid.Icon,
                                      Glyph        = GlyphType.ModelingPrimitivePyramid,
                                      Action       = Pyramid,
                                      Requirements = 8ul
                                    } );

      AddCommand(PrismCommand = new Command()
                                  { Caption      = Format.Caption("Prism"),
                                    Description  = "Creates a new prism primitive.",
                                    Icon         = Modeling.Primitives.Prism.Icon,
                                    Glyph        = GlyphType.ModelingPrimitivePrism,
                                    Action       = Prism,
                                    Requirements = 8ul
                                  } );


      AddCommand(FrustumCommand = new Command()
                                    { Caption      = Format.Caption("Frustum"),
                                      Description  = "Creates a new frustum primitive.",
                                      Icon         = Modeling.Primitives.Frustum.Icon,
                                      Glyph        = GlyphType.ModelingPrimitiveFrustum,
                                      Action       = Frustum,
                                      Requirements = 8ul
                                    } );

      AddCommand(TorusCommand = new Command()
                                  { Caption      = Format.Caption("Torus"),
                                    Description  = "Creates a new torus primitive.",
                                    Icon         = Modeling.Primitives.Torus.Icon,
                                    Glyph        = GlyphType.ModelingPrimitiveTorus,
                                    Action       = Torus,
                                    Requirements = 8ul
                                  } );


      // This is the first operation command. From here on, the Description says "operation" and
      // the Icon is read from Modeling.Operations.
      AddCommand(UnionCommand = new Command()
                                  { Caption      = Format.Caption("Union"),
                                    Description  = "Creates a new union operation.",
                                    Icon         = Modeling.Operations.Union.Icon,
                                    Glyph        = GlyphType.ModelingOperationUnion,
                                    Action       = Union,
                                    Requirements = 8ul
                                  } );

      AddCommand(IntersectionCommand = new Command()
                                         { Caption      = Format.Caption("Intersection"),
                                           Description  = "Creates a new intersection operation.",
                                           Icon         = Modeling.Operations.Intersection.Icon,
                                           Glyph        = GlyphType.ModelingOperationIntersection,
                                           Action       = Intersection,
                                           Requirements = 8ul
                                         } );

      AddCommand(SubtractionCommand = new Command()
                                        { Caption      = Format.Caption("Subtraction"),
                                          Description  = "Creates a new subtraction operation.",
                                          Icon         = Modeling.Operations.Subtraction.Icon,
                                          Glyph        = GlyphType.ModelingOperationSubtraction,
                                          Action       = Subtraction,
                                          Requirements = 8ul
                                        } );

      // Difference gets its own glyph and action, separate from Subtraction.
      AddCommand(DifferenceCommand = new Command()
                                       { Caption      = Format.Caption("Difference"),
                                         Description  = "Creates a new difference operation.",
                                         Icon         = Modeling.Operations.Difference.Icon,
                                         Glyph        = GlyphType.ModelingOperationDifference,
                                         Action       = Difference,
                                         Requirements = 8ul
                                       } );

      // Decomposition is registered last, so it ends the command sequence.
      AddCommand(DecompositionCommand = new Command()
                                          { Caption      = Format.Caption("Decomposition"),
                                            Description  = "Creates a new decomposition operation.",
                                            Icon         = Modeling.Operations.Decomposition.Icon,
                                            Glyph        = GlyphType.ModelingOperationDecomposition,
                                            Action       = Decomposition,
                                            Requirements = 8ul
                                          } );
    }
  }
}
