using System;
using System.Collections.Generic;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;
using Ixbera.Main.Design;
using Ixbera.Main.Input;

namespace Ixbera.Main
{
    /// <summary>
    /// Represents the user interface.
    /// </summary>
    public interface IUserInterface
    {
        /// <summary>
        /// Gets the input listener.
        /// </summary>
        InputListener InputListener
        { get; }

        /// <summary>
        /// Gets the keyboard adapter.
        /// </summary>
        IKeyboardAdapter Keyboard
        { get; }

        /// <summary>
        /// Gets the mouse adapter.
        /// </summary>
        IMouseAdapter Mouse
        { get; }

        /// <summary>
        /// Converts a given texture instance into a an image source for the user interface.
        /// </summary>
        /// <param name="texture">texture</param>
        object TextureToImageSource(ITexture2d texture);

        /// <summary>
        /// Gets an enumerator object to access all workspace views.
        /// </summary>
        IEnumerable<WorkspaceView> Views { get; }

        /// <summary>
        /// Gets the primary workspace view instance.
        /// </summary>
        WorkspaceView PrimaryView { get; }

        /// <summary>
        /// Gets the secondary workspace view instance.
        /// </summary>
        WorkspaceView SecondaryView { get; }

        /// <summary>
        /// Gets the tertiary workspace view instance.
        /// </summary>
        WorkspaceView TertiaryView { get; }

        /// <summary>
        /// Gets the visual theme.
        /// </summary>
        IVisualTheme CurrentTheme { get; }

        /// <summary>
        /// Gets the dialog stack instance.
        /// </summary>
        DialogStack Dialogs { get; }

        /// <summary>
        /// Gets the user interface clock.
        /// </summary>
        ICoroutineClock DefaultClock { get; }

        /// <summary>
        /// Gets the animation clock.
        /// </summary>
        ICoroutineClock AnimationClock { get; }

        /// <summary>
        /// Gets the high speed clock.
        /// </summary>
        ICoroutineClock HighSpeedClock { get; }

        /// <summary>
        /// Gets the low speed clock.
        /// </summary>
        ICoroutineClock LowSpeedClock { get; }

        /// <summary>
        /// Copies the given text string to the system clipboard.
        /// </summary>
        /// <param name="text">text string</param>
        void CopyToClipboard(string text);

        /// <summary>
        /// Creates a new coroutine clock execution class instance.
        /// </summary>
        /// <param name="interval">interval</param>
        /// <returns>Returns a new coroutine clock execution class instance</returns>
        ICoroutineClock CreateClock(TimeSpan interval);

        /// <summary>
        /// Shows the quick menu.
        /// </summary>
        /// <param name="context">context</param>
        void ShowQuickMenu(object context);

        /// <summary>
        /// Shows the menu dialog.
        /// </summary>
        /// <param name="context">menu context</param>
        void ShowMenuDialog(IMenuContext context);

        /// <summary>
        /// Shows the entity dialog.
        /// </summary>
        /// <param name="entity">entity</param>
        void ShowEntityDialog(IEntity entity);

        /// <summary>
        /// Closes the entity dialog.
        /// </summary>
        void CloseEntityDialog();

        /// <summary>
        /// Restores the entity dialog.
        /// </summary>
        void RestoreEntityDialog();

        /// <summary>
        /// Displays the login page.
        /// </summary>
        void ShowLoginPage();

        /// <summary>
        /// Displays the main menu.
        /// </summary>
        void ShowMainMenu();

        /// <summary>
        /// Displays the editor page.
        /// </summary>
        void ShowEditorPage();

        /// <summary>
        /// Opens the company web site.
        /// </summary>
        void OpenCompanyWebsite();

        /// <summary>
        /// Closes the application.
        /// </summary>
        void CloseApplication();

        /// <summary>
        /// Displays a dialog to open a model file instance.
        /// </summary>
        string OpenModelFileDialog();

        /// <summary>
        /// Displays a dialog to open an export file instance.
        /// </summary>
        string OpenExportDialog();

        /// <summary>
        /// Displays a dialog to open an export file instance.
        /// </summary>
        string OpenExportFileDialog();

        /// <summary>
        /// Displays a dialog to open a project file instance.
        /// </summary>
        string ShowOpenProjectDialog();

        /// <summary>
        /// Displays a dialog to open a file instance.
        /// </summary>
        /// <param name="title">dialog title</param>
        /// <param name="filter">file type filter</param>
        /// <param name="path">initial path</param>
        string ShowOpenFileDialog(string title, string filter, string path);

        /// <summary>
        /// Displays a dialog to save a file instance.
        /// </summary>
        /// <param name="title">dialog title</param>
        /// <param name="filter">file type filter</param>
        /// <param name="path">initial path</param>
        string ShowSaveFileDialog(string title, string filter, string path);

        /// <summary>
        /// Displays a dialog to save a project file instance.
        /// </summary>
        string ShowSaveProjectDialog();

        /// <summary>
        /// Displays a dialog to open a file instance.
        /// </summary>
        string[] OpenAnyFileDialog();

        /// <summary>
        /// Displays a dialog to open a folder.
        /// </summary>
        /// <param name="title">browse dialog title</param>
        /// <param name="initialPath">initial path</param>
        /// <param name="multiSelect">whether to allow multiple selection</param>
        string[] FolderBrowserDialog(string title, string initialPath, bool multiSelect);

        /// <summary>
        /// Closes all user interface dialogs.
        /// </summary>
        void CloseDialogs();

        /// <summary>
        /// Save a given texture to a file.
        /// </summary>
        /// <param name="texture">texture</param>
        /// <param name="filepath">file path</param>
        void SaveTexture(ITexture2d texture, string filepath);
    }
}
