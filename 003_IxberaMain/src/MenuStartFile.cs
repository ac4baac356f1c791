/*
 * Builds a file start menu of five commands that each forward straight to the running
 * application's project manager, so all the work happens there. The menu holds no state and needs
 * no project. Its commands are created once in the constructor and registered in the order New,
 * Open, Browse, Refresh, Batch.
 */
using Ixbera.Base.Binding;
using Ixbera.Base.Text;


namespace Ixbera.Main
{
  public sealed class MenuStartFile : CommandMenu
  {
    #region commands

    public ICommand  NewCommand      { get; }
    public ICommand  OpenCommand     { get; }
    public ICommand  BrowseCommand   { get; }

    public ICommand  RefreshCommand  { get; }
    public ICommand  BatchCommand    { get; }

    #endregion


    #region methods

    public void  New()
    {
      // Application.Instance is read when the command runs, so the manager used is the current
      // one, not one captured at construction.
      Application.Instance.ProjectManager.New();
    }

    public void  Open()
    {
      Application.Instance.ProjectManager.Open();
    }

    public void  Browse()
    {
      Application.Instance.ProjectManager.Browse();
    }

    public void  Refresh()
    {
      Application.Instance.ProjectManager.Refresh();
    }

    public void  Batch()
    {
      Application.Instance.ProjectManager.Batch();
    }

    #endregion


    public MenuStartFile()
    {

      AddCommand(NewCommand = new Command()
                                  { Caption      = Format.Caption("New"),
                                    Glyph        = GlyphType.ProjectNew,
                                    Action       = New
                                  } );

      AddCommand(OpenCommand = new Command()
                                 { Caption      = Format.Caption("Open"),
                                   Glyph        = GlyphType.ProjectOpen,
                                   Action       = Open
                                 } );

      // Browse reuses the ProjectOpen glyph, so Open and Browse show the same picture and differ
      // only in caption.
      AddCommand(BrowseCommand = new Command()
                                   { Caption      = Format.Caption("Browse"),
                                     Glyph        = GlyphType.ProjectOpen,
                                     Action       = Browse
                                   } );

      // Refresh uses the generic ItemUpdate glyph rather than one specific to projects.
      AddCommand(RefreshCommand = new Command()
                                    { Caption      = Format.Caption("Refresh"),
                                      Glyph        = GlyphType.ItemUpdate,
                                      Action       = Refresh
                                    } );

      AddCommand(BatchCommand = new Command()
                                  { Caption      = Format.Caption("Batch"),
                                    Glyph        = GlyphType.BatchProcessing,
                                    Action       = Batch
                                  } );
    }
  }
}
