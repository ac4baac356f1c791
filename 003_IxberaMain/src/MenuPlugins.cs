/*
 * Keeps a list of script plugins that is filled only while the menu is shown. Showing the menu
 * clears the list and scans the common plugins folder, then the user folder, for .py files,
 * wrapping each one in a ScriptPlugin; hiding it clears the list again. A toggle command with an
 * F3 hotkey opens the menu dialog for this object.
 */
using System.IO;

using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Input;

using Ixbera.Main.Binding;


namespace Ixbera.Main
{
  public sealed class MenuPlugins : Entity, IMenuContext
  {

    #region properties

    public string   Caption      => "Python Plugins";
    public string   Description  => "Listing of available script plugins.";

    public           Project Project      { get; }

    public           ICommandToggle MenuToggle    { get; }
    public           IEntityList    PluginsList   { get; }

    #endregion


    #region methods

    /// <summary>
    /// Scans only the top level of the folder. The extension match is exact and case-sensitive, so
    /// tool.py is kept while tool.PY and tool.pyc are skipped.
    /// </summary>
    void  SearchDirectory(string pluginsPath)
    {
      foreach (var fileName in Directory.EnumerateFiles(pluginsPath))
      {
        if (Path.GetExtension(fileName) == ".py")
        {
          var  plugin = new ScriptPlugin(fileName);

          PluginsList.Add(plugin);
        }
      }
    }

    #endregion

    #region IMenuContext

    public void  OnShowMenu()
    {
      // Clearing first stops entries from piling up across repeated shows. A file found in both
      // folders is still listed twice, common copy first.
      PluginsList.Clear();

      SearchDirectory(ScriptPlugin.GetCommonPluginsPath());
      SearchDirectory(ScriptPlugin.GetUserPluginsPath());
    }

    public void  OnHideMenu()
    {
      PluginsList.Clear();
    }

    #endregion


    public MenuPlugins(Project project) : base(UniqueId.CreateFromPRNG())
    {
      Project   = project;


      AddFeature(MenuToggle = new CommandToggle()
                               { Caption      = Caption,
                                 Description  = Description,
                                 Glyph        = GlyphType.FeaturePluginsAndScripting,
                                 Hotkey       = new Hotkey("F3"),
                                 Action       = () => Application.Instance.UserInterface.ShowMenuDialog(this), 
                                 Requirements = 128ul,
                               } );


      PluginsList     = new EntityList();
    }
  }
}
