/*
 * Builds the application start menu of seven commands: two show fixed text in centered message
 * dialogs, one opens the license session dialog, one opens the project manager's options, two
 * launch external pages through the operating system, and one closes the application. It needs no
 * project, because every action reaches shared state through Application.Instance or static
 * Application members. Launch failures are caught and reported in a failure dialog, so they do not
 * leave the command.
 */
using System;
using System.Diagnostics;

using Ixbera.Base.Binding;
using Ixbera.Base.Text;

using Ixbera.Main.Binding;
using Ixbera.Main.Protection.Frontend;


namespace Ixbera.Main
{
  public sealed class MenuStartApp : CommandMenu
  {
    #region commands

    public ICommand  AboutCommand     { get; }
    public ICommand  SupportCommand   { get; }
    public ICommand  LicenseCommand   { get; }
    public ICommand  OptionsCommand   { get; }
    public ICommand  ManualCommand    { get; }
    public ICommand  WebsiteCommand   { get; }

    public ICommand  ExitCommand      { get; }

    #endregion


    #region methods

    public void  About()
    {
      // The text is the static Application.About value, centered, shown with the same glyph the
      // About command uses.
      var  popup = new DialogMessage("About", Application.About, TextAlignment.Center, GlyphType.ApplicationAbout);

      popup.Open();
    }

    public void  Support()
    {
      // Same dialog shape as About, with the Support text and glyph.
      var  popup = new DialogMessage("Support", Application.Support, TextAlignment.Center, GlyphType.ApplicationSupport);

      popup.Open();
    }

    public void  License()
    {
      // Wraps the application's current license session; a new dialog is built each time the
      // command runs.
      var  popup = new DialogSession(Application.Instance.LicenseSession);

      popup.Open();
    }

    /// <summary>
    /// Shows the archive manager's options (tile sorting and filter).
    /// </summary>
    public void  Options()
    {
      // Shows the project manager's Options object in the generic entity dialog.
      Application.Instance.UserInterface.ShowEntityDialog(Application.Instance.ProjectManager.Options);
    }

    public void  Manual()
    {
      try
      {
        // Process.Start hands the address to the operating system. Any exception it throws is
        // turned into a failure dialog that shows only the exception's message, so the exception
        // does not leave this method.
        Process.Start(@"https://manual.product.example");
      }
      catch (Exception failure)
      {
        var  popup = new DialogFailure(failure.Message);
        popup.Open();
      }
    }

    public void  Website()
    {
      try
      {
        // Same launch and error handling as Manual, with a different address.
        Process.Start(@"https://www.product.example");
      }
      catch (Exception failure)
      {
        var  popup = new DialogFailure(failure.Message);
        popup.Open();
      }
    }

    public void  Exit()
    {
      // Shutdown goes through the user interface's CloseApplication rather than ending the process
      // directly.
      Application.Instance.UserInterface.CloseApplication();
    }

    #endregion


    /// <summary>
    /// None of these commands sets a Requirements mask, a Description or an Icon; each has only a
    /// caption, a glyph and an action.
    /// </summary>
    public MenuStartApp()
    {

      AddCommand(AboutCommand = new Command()
                                  { Caption    = Format.Caption("About"),
                                    Glyph      = GlyphType.ApplicationAbout,
                                    Action     = About
                                  } );

      AddCommand(SupportCommand = new Command()
                                    { Caption    = Format.Caption("Support"),
                                      Glyph      = GlyphType.ApplicationSupport,
                                      Action     = Support
                                    } );

      AddCommand(LicenseCommand = new Command()
                                    { Caption    = Format.Caption("License"),
                                      Glyph      = GlyphType.ApplicationLicense,
                                      Action     = License
                                    } );

      AddCommand(OptionsCommand = new Command()
                                    { Caption    = Format.Caption("Options"),
                                      Glyph      = GlyphType.ApplicationOptions,
                                      Action     = Options
                                    } );

      AddCommand(ManualCommand = new Command()
                                   { Caption      = Format.Caption("Manual"),
                                     Glyph        = GlyphType.ApplicationManual,
                                     Action       = Manual
                                   } );

      AddCommand(WebsiteCommand = new Command()
                                    { Caption      = Format.Caption("Website"),
                                      Glyph        = GlyphType.ApplicationWebsite,
                                      Action       = Website
                                    } );


      // Exit is registered last, so it follows the six informational commands.
      AddCommand(ExitCommand = new Command()
                                 { Caption      = Format.Caption("Exit"),
                                   Glyph        = GlyphType.ApplicationExit,
                                   Action       = Exit
                                 } );
    }
  }
}
