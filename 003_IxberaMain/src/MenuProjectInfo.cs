/*
 * Provides a menu context for project file settings that holds only its project and a toggle
 * command. The toggle opens the menu dialog for this object, and the show and hide hooks do
 * nothing.
 */
using Ixbera.Base;
using Ixbera.Base.Binding;


namespace Ixbera.Main
{
  public sealed class MenuProjectInfo : Entity, IMenuContext
  {

    #region properties

    public string   Caption      => "Project File";
    public string   Description  => "Settings for the project file and metadata.";

    public           Project Project      { get; }
    public           ICommandToggle MenuToggle    { get; }

    #endregion


    #region IMenuContext

    public void  OnShowMenu()
    {

    }

    public void  OnHideMenu()
    {

    }

    #endregion


    public MenuProjectInfo(Project project) : base(UniqueId.CreateFromPRNG())
    {
      Project   = project;


      // Unlike the plugins menu, this toggle sets no Requirements mask and no hotkey.
      AddFeature(MenuToggle = new CommandToggle()
                               { Caption      = Caption,
                                 Description  = Description,
                                 Glyph        = GlyphType.PanelProject,
                                 Action       = () => Application.Instance.UserInterface.ShowMenuDialog(this)
                               } );
    }
  }
}
