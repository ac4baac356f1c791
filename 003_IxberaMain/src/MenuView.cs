/*
 * Groups viewing controls for a project: a presentation submenu, a camera-angles submenu built for
 * the project, and a toggle that opens the menu dialog for this object. It also exposes the user
 * interface's viewports and three settable slots for the current view, camera and angle, which
 * this class never reads or changes itself.
 */
using System.Collections.Generic;

using Ixbera.Base;
using Ixbera.Base.Binding;

using Ixbera.Main.Binding;


namespace Ixbera.Main
{
  public sealed class MenuView : Entity, IMenuContext
  {
    #region properties

    public string   Caption      => "View";
    public string   Description  => "Listing of viewports, cameras and stored camera angles.";

    public           Project Project      { get; }

    /// <summary>
    /// Read through on every access, so it always reflects the user interface's current view
    /// collection.
    /// </summary>
    public IEnumerable<WorkspaceView> Views => Application.Instance.UserInterface.Views;

    public           ICommandToggle MenuToggle    { get; }

    #endregion


    #region menus

    public EditorAnglesMenu        AnglesMenu        { get; }
    public EditorPresentationMenu  PresentationMenu  { get; }

    #endregion


    #region associations

    public           WorkspaceView    CurrentView      { get; set; }
    public           CameraEntity     CurrentCamera    { get; set; }
    public           CameraAngle      CurrentAngle     { get; set; }

    #endregion


    #region IMenuContext

    public void  OnShowMenu()
    {

    }

    public void  OnHideMenu()
    {

    }

    #endregion


    public MenuView(Project project) 
      : base(UniqueId.CreateFromPRNG())
    {
      Project          = project;

      // Features are added in this order: presentation, then angles, then the toggle. Each call
      // passes the same second argument, -1.
      AddFeature(PresentationMenu = new EditorPresentationMenu(), -1);
      AddFeature(AnglesMenu       = new EditorAnglesMenu(project), -1);

      AddFeature(MenuToggle = new CommandToggle()
                               { Caption      = Caption,
                                 Description  = Description,
                                 Glyph        = GlyphType.EditorPresentation,
                                 Action       = () => Application.Instance.UserInterface.ShowMenuDialog(this)
                               }, -1);
    }
  }
}
