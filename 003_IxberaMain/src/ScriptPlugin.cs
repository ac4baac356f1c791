using System;
using System.IO;
using Ixbera.Base;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using Ixbera.Main.Binding;

namespace Ixbera.Main
{
    /// <summary>
    /// Represents a plugin that can be executed as a script.
    /// </summary>
    public sealed class ScriptPlugin : PresentableEntity
    {
        // Properties

        /// <summary>
        /// Gets or sets the filepath of the plugin.
        /// </summary>
        /// <value>The filepath associated with the plugin.</value>
        public string Filepath
        {
            // Filepath is fixed at construction because the property is not editable.
            get { return FilepathProperty.Value; }
            set { FilepathProperty.Value = value; }
        }

        /// <summary>
        /// Gets or sets the title of the plugin.
        /// </summary>
        /// <value>The title associated with the plugin.</value>
        public string Title
        {
            get { return TitleProperty.Value; }
            set { TitleProperty.Value = value; }
        }

        // Attributes

        /// <summary>
        /// Gets the filepath property of the plugin.
        /// </summary>
        /// <value>The property representing the filepath.</value>
        public IPropertyString FilepathProperty { get; }

        /// <summary>
        /// Gets the title property of the plugin.
        /// </summary>
        /// <value>The property representing the title.</value>
        public IPropertyString TitleProperty { get; }

        /// <summary>
        /// Gets the command to execute the plugin.
        /// </summary>
        /// <value>The command used to execute the plugin.</value>
        public ICommand ExecuteCommand { get; }

        // Methods

        /// <summary>
        /// Executes the plugin by loading and executing its content.
        /// </summary>
        public void Execute()
        {
            // A missing file is skipped silently, with no error or log entry.
            if (File.Exists(Filepath))
            {
                var script = File.ReadAllText(Filepath);
                Application.Instance.ConsoleManager.Backend.ExecuteScript(script, false);
            }
        }

        /// <summary>
        /// Creates and returns the plugins folder path at the "Common Application Data" location.
        /// </summary>
        /// <returns>The plugins folder path.</returns>
        /// <remarks>
        /// This does not only find the folder, but creates one if not existing.
        /// </remarks>
        public static string GetCommonPluginsPath()
        {
            // Resolves to the CommonApplicationData folder plus Ixbera\Plugins. Every call also
            // creates the folder if it is absent, so the returned path exists unless creation
            // throws.
            var folderPath = Path.Combine(
                Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                    "Ixbera"),
                "Plugins");

            if (!Directory.Exists(folderPath))
                Directory.CreateDirectory(folderPath);

            return folderPath;
        }

        /// <summary>
        /// Creates and returns the plugins folder path at the "User Personal" location.
        /// </summary>
        /// <returns>The plugins folder path.</returns>
        /// <remarks>
        /// This does not only find the folder, but creates one if not existing.
        /// </remarks>
        public static string GetUserPluginsPath()
        {
            // Resolves to the Personal folder plus Ixbera\Plugins, created on demand like the
            // common path.
            var folderPath = Path.Combine(
                Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.Personal),
                    "Ixbera"),
                "Plugins");

            if (!Directory.Exists(folderPath))
                Directory.CreateDirectory(folderPath);

            return folderPath;
        }

        #region Helper Methods

        /// <summary>
        /// Returns the file name with its extension, such as "tool.py" for a path ending in that
        /// name. A missing file or a file-info failure is logged and yields an empty string rather
        /// than an exception.
        /// </summary>
        private static string FindTitle(string filepath)
        {
            try
            {
                var info = new FileInfo(filepath);
                if (info.Exists)
                {
                    return info.Name;
                }

                Log.Failure($"Plugin '{filepath}' does not exist.");
            }
            catch
            {
                Log.Failure($"Unable to get file info for plugin '{filepath}'.");
            }

            return string.Empty;
        }

        #endregion

        #region Constructors

        /// <summary>
        /// Each instance gets a new random id, so two plugins built from the same path are distinct
        /// entities.
        /// </summary>
        public ScriptPlugin(string filepath) : base(UniqueId.CreateFromPRNG())
        {
            // Initialize name

            Name = FindTitle(filepath);

            // Initialize attributes

            FilepathProperty = new PropertyString
            {
                Caption = Format.Caption("Filepath"),
                Editable = false,
                Value = filepath
            };
            AddFeature(FilepathProperty);

            // FindTitle runs a second time here, so Title and Name match only if the file's state
            // does not change between the calls.
            TitleProperty = new PropertyString
            {
                Caption = Format.Caption("Title"),
                Editable = false,
                Value = FindTitle(filepath)
            };
            AddFeature(TitleProperty);

            // The command calls Execute, which reads the file at execution time, so later edits to
            // the script take effect.
            ExecuteCommand = new Command
            {
                Caption = Format.Caption("Execute"),
                Glyph = GlyphType.ConsoleExecute,
                Action = Execute
            };
            AddFeature(ExecuteCommand);
        }

        #endregion
    }
}
