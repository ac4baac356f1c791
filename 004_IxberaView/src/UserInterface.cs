/*
 * Implements the application's user-interface service on WPF. The constructor loads the dark theme
 * and creates a dialog stack and four coroutine clocks. Run then takes the primary window, wires
 * the keyboard, the mouse and an input listener to it, starts a splash-screen coroutine,
 * initialises the window and enters the WPF message loop. Most other methods forward to the
 * primary window or wrap a standard open or save dialog, returning the chosen path or null when
 * the user cancels. Run has to come before any method that dereferences MainWindow without a null
 * check.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Main;
using Ixbera.Main.Binding;
using Ixbera.Main.Data;
using Ixbera.Main.Input;
using Ixbera.View.Abstractions;
using Ixbera.View.Binding;
using Ixbera.View.Dialogs;
using Color = Ixbera.Base.Color;
using Conversion = Ixbera.View.Bindings.Conversion;

namespace Ixbera.View
{
    public sealed class UserInterface
        : IUserInterface
    {
        #region Visibility

        /// <summary>
        /// InputListener, Keyboard, MainWindow and Mouse are assigned only in Run and stay null
        /// until then; SplashScreen is set by the splash coroutine.
        /// </summary>
        public InputListener InputListener  { get; private set; }
        public IKeyboardAdapter Keyboard  { get; private set; }

        public PrimaryWindow MainWindow  { get; private set; }
        public Window SplashScreen  { get; private set; }

        /// <summary>
        /// These four read through MainWindow.EditorPage, so reading them before Run throws a
        /// NullReferenceException.
        /// </summary>
        public IEnumerable<WorkspaceView> Views => MainWindow.EditorPage.Views;
        public WorkspaceView PrimaryView => MainWindow.EditorPage.PrimaryView;
        public WorkspaceView SecondaryView => MainWindow.EditorPage.SecondaryView;
        public WorkspaceView TertiaryView => MainWindow.EditorPage.TertiaryView;

        public IMouseAdapter Mouse  { get; private set; }
        
        /// <summary>
        /// Reads Theme.Current on each call instead of keeping its own copy.
        /// </summary>
        public IVisualTheme CurrentTheme => Theme.Current;
        
        #endregion
        #region Control

        public void Run(Ixbera.Main.Application application, PrimaryWindow primaryWindow)
        {
            this.MainWindow = primaryWindow;

            // The adapters use AnimationClock (a RenderClock) and the listener uses the 20 ms
            // DefaultClock, all built in the constructor, so they already exist here.
            this.Keyboard = new KeyboardAdapter(this.MainWindow, AnimationClock);
            this.Mouse = new MouseAdapter(this.MainWindow, AnimationClock);
            this.InputListener = new InputListener(this.Keyboard, this.Mouse, DefaultClock);

            // SplashScreenRoutine reads MainWindow for its DPI and hooks its Closed event, so
            // MainWindow has to be assigned above first.
            Coroutine.Run(this.SplashScreenRoutine, "SplashScreenRoutine");

            this.MainWindow.Initialize(application);

            // WPF's Application.Run shows the window and blocks until shutdown, so this method
            // returns only after the application exits, for example through CloseApplication.
            System.Windows.Application.Current.Run(MainWindow);
        }
        
        public void ShowQuickMenu(Object context)
        {
            this.MainWindow.ShowQuickMenu(context);
        }

        public void ShowMenuDialog(IMenuContext context)
        {
            this.MainWindow.ShowMenuPanel(context);
        }

        public void ShowEntityDialog(IEntity entity)
        {
            // Restricted entities open only with a development license; otherwise a failure dialog
            // is shown and MainWindow is never asked to open the entity.
            if (!Ixbera.Main.Application.Instance.HasDevelopmentLicense() && entity.Restricted)
            {
                    new DialogFailure("Access to this entity is restricted.").Open();
                    return;
            }

            this.MainWindow.ShowEntityDialog(entity);
        }

        public void CloseEntityDialog()
        {
            this.MainWindow.CloseEntityDialog();
        }

        public void RestoreEntityDialog()
        {
            this.MainWindow.RestoreEntityDialog();
        }

        public void ShowLoginPage()
        {
            // These three forwarders use the null-conditional call, so before Run they do nothing,
            // whereas the other forwarders throw when MainWindow is null.
            MainWindow?.ShowLoginPage();
        }

        public void ShowMainMenu()
        {
            MainWindow?.ShowMainMenu();
        }

        public void ShowEditorPage()
        {
            MainWindow?.ShowEditorPage();
        }

        public void OpenCompanyWebsite()
        {
            // An exception from starting the browser process is shown in a message box instead of
            // propagating to the caller.
            try
            {
                System.Diagnostics.Process.Start("https://www.ixbera.com");
            }
            catch (Exception exception)
            {
                MessageBox.Show(exception.Message);
            }
        }
        
        public void CloseApplication()
        {
            System.Windows.Application.Current.Shutdown();
        }

        public String OpenModelFileDialog()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog()
            {
                Multiselect = false,
                ValidateNames = true,
                DereferenceLinks = true,
                Filter = "STEP Files|*.stp;*.step|IGES Files|*.igs;*.iges|STL Files|*.stl"
            };
            var result = dialog.ShowDialog();

            // ShowDialog returns a nullable bool, so comparing with true treats both false and
            // null as a cancel; every dialog method below follows the same pattern and returns
            // null then.
            if (result == true)
            {
                return dialog.FileName;
            }

            return null;
        }
        public String OpenExportDialog()
        {
            var dialog = new Microsoft.Win32.SaveFileDialog()
            {
                ValidateNames = true,
                DereferenceLinks = true,
                Filter = "STEP Files|*.stp;*.step|IGES Files|*.igs;*.iges|STL Files|*.stl"
            };
            var result = dialog.ShowDialog();

            if (result == true)
            {
                return dialog.FileName;
            }

            return null;
        }
        
        public String OpenExportFileDialog()
        {
            var dialog = new Microsoft.Win32.SaveFileDialog()
            {
                ValidateNames = true,
                DereferenceLinks = true,
                Filter = "STL Files|*.stl"
            };
            var result = dialog.ShowDialog();

            if (result == true)
            {
                return dialog.FileName;
            }

            return null;
        }

        public String ShowOpenProjectDialog()
        {
            var dialog = new Microsoft.Win32.OpenFileDialog()
            {
                Multiselect = false,
                ValidateNames = true,
                DereferenceLinks = true,
                Filter = "Ixbera Project Files|*.vmp|Ixbera Template Files|*.vmt"
            };
            var result = dialog.ShowDialog();

            if (result == true)
            {
                return dialog.FileName;
            }

            return null;
        }

        /// <summary>
        /// Only path sets the starting folder; filter goes straight to the dialog, so it must use
        /// the Name|pattern form of the filters above, or WPF rejects it with an exception.
        /// </summary>
        public String ShowOpenFileDialog(String title, String filter, String path)
        {
            var dialog = new Microsoft.Win32.OpenFileDialog()
            {
                Title = title,
                Multiselect = false,
                ValidateNames = true,
                DereferenceLinks = true,
                Filter = filter,
                InitialDirectory = path
            };
            var result = dialog.ShowDialog();

            if (result == true)
            {
                return dialog.FileName;
            }

            return null;
        }

        public string ShowSaveFileDialog(string title, string filter, string path)
        {
            // The path is split so the dialog opens in its folder with its name filled in; for
            // example, D:\Models\part.stl gives the folder D:\Models and the name part.stl.
            String dir = System.IO.Path.GetDirectoryName(path);
            String name = System.IO.Path.GetFileName(path);

            var dialog = new Microsoft.Win32.SaveFileDialog()
            {
                Title = title,
                ValidateNames = true,
                DereferenceLinks = true,
                Filter = filter,
                InitialDirectory = dir,
                FileName = name
            };
            var result = dialog.ShowDialog();

            if (result == true)
            {
                return dialog.FileName;
            }

            return null;
        }

        public String ShowSaveProjectDialog()
        {
            var dialog = new Microsoft.Win32.SaveFileDialog()
            {
                ValidateNames = true,
                DereferenceLinks = true,
                Filter = "Project Files|*.vmp"
            };
            var result = dialog.ShowDialog();

            if (result == true)
            {
                return dialog.FileName;
            }

            return null;
        }
        
        public String[] OpenAnyFileDialog()
        {
            // This is the only file dialog here with multi-select and no filter, so it returns
            // every chosen path, or null on cancel.
            var dialog = new Microsoft.Win32.OpenFileDialog()
            {
                Multiselect = true,
                ValidateNames = true,
                DereferenceLinks = true
            };
            var result = dialog.ShowDialog();

            if (result == true)
            {
                return dialog.FileNames;
            }

            return null;
        }

        public String[] FolderBrowserDialog(String title, String initialPath, bool multiSelect)
        {
            var dialog = new DialogSelectFolder()
            {
                Title = title, 
                InitialPath = initialPath,
                MultiSelect = multiSelect
            };
            // Uses the application's own DialogSelectFolder, and ResultPaths is copied to an array
            // only when the result is true.
            var result = dialog.ShowDialog((Window) null, false);

            if (result == true)
            {
                return dialog.ResultPaths.ToArray();
            }

            return null;
        }

        public void CloseDialogs()
        {
            this.MainWindow.CloseDialogs();
        }

        public void SaveTexture(ITexture2d texture, String filepath)
        {
            ImageHelper.WriteToFile(texture, filepath);
        }

        public void CopyToClipboard(string text)
        {
            System.Windows.Clipboard.SetText(text);
        }

        public object TextureToImageSource(ITexture2d texture)
        {
            return ImageHelper.ToBitmap(texture);
        }

        /// <summary>
        /// Renders every exported type in the Ixbera.View.Glyphs namespace that is a GlyphBase into
        /// a size-by-size PNG tinted with tint, one file per type named from its shortened type
        /// name.
        /// </summary>
        public void ExportGlyphs(Color tint, ulong size)
        {
            // Output goes to Documents\Ixbera\Development\Glyphs and is created on first use;
            // existing PNGs of the same name are overwritten by FileMode.Create.
            String rootPath = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "Ixbera", "Development", "Glyphs");
            bool create = !System.IO.Directory.Exists(rootPath);
            
            if (create)
            {
                System.IO.Directory.CreateDirectory(rootPath);
            }
            
            // size is the pixel edge length; it becomes the double fields of Size here and later
            // the integer width and height of the bitmap.
            Size rectangle = new Size(size, size);

            // Remove(0, 22) strips exactly the "Ixbera.View.Glyphs." prefix plus two more
            // characters, since that prefix is 20 long; changing the namespace filter needs a
            // matching change to 22.
            var types = AssemblyMetadata.Reference.GetExportedTypes()
                .Where(type => type.FullName.StartsWith("Ixbera.View.Glyphs."))
                .Select(type => new Tuple<Type, String>(type, type.FullName.Remove(0, 22)));

            foreach (var typeInfo in types)
            {
                // Activator.CreateInstance needs a public parameterless constructor and throws
                // without one, ending the export; types that are not GlyphBase are skipped.
                if (Activator.CreateInstance(typeInfo.Item1) is GlyphBase glyph)
                {
                    // The glyph belongs to no window, so it is measured, arranged and laid out by
                    // hand; without these calls it would have no size when it is rendered.
                    glyph.Width = rectangle.Width;
                    glyph.Height = rectangle.Height;
                    glyph.PrimaryTint = Conversion.ToMediaBrush(tint);
                    glyph.Measure(rectangle);
                    glyph.Arrange(new Rect(rectangle));
                    glyph.UpdateLayout();
                    
                    // At 96 DPI one device-independent unit is one pixel, so a size of 64 yields a
                    // 64 by 64 PNG.
                    RenderTargetBitmap output = new RenderTargetBitmap((int) rectangle.Width, (int) rectangle.Height,
                        96.0, 96.0, PixelFormats.Pbgra32);
                    
                    output.Render(glyph);
                    
                    String data = System.IO.Path.Combine(rootPath, typeInfo.Item2 + ".png");

                    using (FileStream stream = new FileStream(data, FileMode.Create))
                    {
                        PngBitmapEncoder encoder = new PngBitmapEncoder();
                        encoder.Frames.Add(BitmapFrame.Create(output));
                        encoder.Save(stream);
                    }
                }
            }
        }

        #region Application clocks

        /// <summary>
        /// Each clock is created once in the constructor: DefaultClock ticks every 20 ms,
        /// HighSpeedClock every 10 ms and LowSpeedClock every 100 ms, while AnimationClock is a
        /// RenderClock.
        /// </summary>
        public ICoroutineClock DefaultClock { get; }
        public ICoroutineClock AnimationClock { get; }
        public ICoroutineClock HighSpeedClock { get; }
        public ICoroutineClock LowSpeedClock { get; }
        
        /// <summary>
        /// Each call returns a new DispatcherClock that is shared with none of the clocks above.
        /// </summary>
        public ICoroutineClock CreateClock(TimeSpan interval)
        {
            return new DispatcherClock(interval);
        }

        #endregion

        private System.Collections.IEnumerator SplashScreenRoutine(ICoroutineExecution execution)
        {
            BitmapSource image = ImageHelper.ToBitmap(
                Main.Data.TextureHelper.ReadFromResource(@"Ixbera.Main.Resources\SplashScreen.png"));

            // The DPI of the main window gives the display scale used to size the splash window
            // below.
            DpiScale dpi = VisualTreeHelper.GetDpi(MainWindow);

            // Dividing by the scale keeps the window at the bitmap's size on screen; at a scale of
            // 1.5, a bitmap 600 units wide gives a window 400 units wide.
            this.SplashScreen = new Window
            {
                Width = image.Width / dpi.DpiScaleX,
                Height = image.Height / dpi.DpiScaleY,
                WindowStartupLocation = WindowStartupLocation.CenterScreen,
                Content = new Image
                {
                    Source = image
                },
                WindowStyle = WindowStyle.None,
                AllowsTransparency = true,
                Topmost = true
            };

            // Closing the main window also closes the splash, and a mouse press on the splash
            // dismisses it early.
            this.MainWindow.Closed += (s, e) =>
            {
                this.SplashScreen.Close();
            };
            this.SplashScreen.MouseDown += (s, e) =>
            {
                this.SplashScreen.Close();
            };

            this.SplashScreen.Show();

            // The routine suspends for Coroutine.Wait(8000) and then closes the splash.
            yield return Coroutine.Wait(8000);

            this.SplashScreen.Close();
        }

        #endregion
        #region Lifecycle

        public UserInterface(System.Windows.Application application)
        {
            // Loads a ThemeDark into the WPF application that is passed in; ThemeLight is not
            // chosen anywhere in this class.
            Theme.Load(new ThemeDark(), application);

            this.Dialogs = new DialogStack();

            // The clocks are built here rather than in Run because Run passes AnimationClock and
            // DefaultClock to the adapters and the listener.
            this.DefaultClock = new DispatcherClock(TimeSpan.FromMilliseconds(20.0));
            this.AnimationClock = new RenderClock();
            this.HighSpeedClock = new DispatcherClock(TimeSpan.FromMilliseconds(10.0));
            this.LowSpeedClock = new DispatcherClock(TimeSpan.FromMilliseconds(100.0));
        }

        #endregion
        #region Temp
        
        /// <summary>
        /// Created once in the constructor, and with no setter the same stack lasts for the
        /// object's lifetime.
        /// </summary>
        public DialogStack Dialogs { get; }

        #endregion
    }
}
