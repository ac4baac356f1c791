/*
 * Builds the "File" command menu, whose entries forward to an ArchiveManager supplied at
 * construction. The constructor creates seven Command objects. Each gets a caption, description
 * and glyph, and an Action pointing at one of the public wrapper methods. Each is stored in a
 * read-only ICommand property for binding and registered with AddCommand. Invoking a command runs
 * its wrapper, which makes a single call on the shared Manager. Apart from Manager, the menu keeps
 * no state.
 */
using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using Ixbera.Base.Input;

namespace Ixbera.Main
{
    public sealed class ProjectFileMenu : CommandMenu
    {
        #region Helpers

        /// <summary>
        /// Set once in the constructor. Each wrapper below makes one call on it and returns
        /// nothing, so any outcome or failure of a file action is left to the manager.
        /// </summary>
        private ArchiveManager Manager { get; }

        public void New()
        {
            Manager.New();
        }

        public void Open()
        {
            Manager.Open();
        }

        public void Merge()
        {
            Manager.Import();
        }

        public void Save()
        {
            Manager.Save();
        }

        public void SaveAsCopy()
        {
            Manager.SaveAsCopy();
        }

        public void SaveAsTemplate()
        {
            Manager.SaveAsTemplate();
        }

        public void ExportToJson()
        {
            Manager.ExportToJson();
        }

        public void Close()
        {
            Manager.Close();
        }

        #endregion

        #region Binding

        /// <summary>
        /// Each command property holds the same object that was passed to AddCommand, so a binding
        /// to the property and the menu entry share one command instance.
        /// </summary>
        public ICommand NewCommand { get; }

        public ICommand OpenCommand { get; }

        public ICommand SaveCommand { get; }

        public ICommand SaveAsCopyCommand { get; }

        public ICommand SaveAsTemplateCommand { get; }

        public ICommand ExportToJsonCommand { get; }

        public ICommand CloseCommand { get; }

        #endregion

        #region Initialization

        /// <summary>
        /// Sets Name and Caption, then builds the commands one by one and registers each right
        /// after assigning its property. The AddCommand order is New, Open, Save, SaveAsCopy,
        /// SaveAsTemplate, ExportToJson, Close.
        /// </summary>
        public ProjectFileMenu(ArchiveManager manager)
        {
            Name = "ProjectFileMenu";
            Caption = "File";

            Manager = manager;

            // Action is bound to the wrapper method rather than to the manager, so invoking the
            // command runs New, which then calls Manager.New.
            var newCommand = new Command()
            {
                Caption = Format.Caption("New"),
                Description = "Creates a new project.",
                Glyph = GlyphType.ProjectNew,
                Hotkey = new Hotkey("Control + N"),
                Action = New
            };

            ICommand command = newCommand;
            NewCommand = newCommand;
            AddCommand(command);

            var openCommand = new Command()
            {
                Caption = Format.Caption("Open"),
                Description = "Opens an existing project file.",
                Glyph = GlyphType.ProjectOpen,
                Hotkey = new Hotkey("Control + O"),
                Action = Open
            };

            command = openCommand;
            OpenCommand = openCommand;
            AddCommand(command);

            var saveCommand = new Command()
            {
                Caption = Format.Caption("Save"),
                Description = "Saves the current project.",
                Glyph = GlyphType.ProjectSave,
                Hotkey = new Hotkey("Control + S"),
                Action = Save
            };

            command = saveCommand;
            SaveCommand = saveCommand;
            AddCommand(command);

            // Uses Control + Alt + S, which keeps it distinct from the plain Control + S of Save.
            var saveAsCopyCommand = new Command()
            {
                Caption = Format.Caption("SaveAsCopy"),
                Description = "Saves the current project to a new file.",
                Glyph = GlyphType.ProjectSaveAsCopy,
                Hotkey = new Hotkey("Control + Alt + S"),
                Action = SaveAsCopy
            };

            command = saveAsCopyCommand;
            SaveAsCopyCommand = saveAsCopyCommand;
            AddCommand(command);

            var saveAsTemplate = new Command()
            {
                Caption = Format.Caption("SaveAsTemplate"),
                Description = "Saves the current project as a template.",
                Glyph = GlyphType.ProjectSaveAsTemplate,
                Hotkey = new Hotkey("Control + Alt + T"),
                Action = SaveAsTemplate
            };

            command = saveAsTemplate;
            SaveAsTemplateCommand = saveAsTemplate;
            AddCommand(command);

            // Export and Close are built without a Hotkey; unlike the five commands above, they
            // get no key combination.
            var exportToJson = new Command()
            {
                Caption = Format.Caption("ExportToJson"),
                Description = "Exports the current project to JSON format.",
                Glyph = GlyphType.ProjectExportToJson,
                Action = ExportToJson
            };

            command = exportToJson;
            ExportToJsonCommand = exportToJson;
            AddCommand(command);

            var closeCommand = new Command()
            {
                Caption = Format.Caption("Close"),
                Description = "Closes the current project.",
                Glyph = GlyphType.ProjectClose,
                Action = Close
            };

            command = closeCommand;
            CloseCommand = closeCommand;
            AddCommand(command);
        }

        #endregion
    }
}
