/*
 * Starts the WPF desktop application on a single-threaded apartment thread. It sets the thread
 * culture and forces the interop types to initialize, then wires logging and native callbacks and
 * registers assemblies with a type database and a console backend. It builds the engine services,
 * hands them to the shared application instance and runs the primary window until the UI loop
 * returns. Afterwards it shuts the application down, forces a full garbage collection and removes
 * the log writer, pipes and callbacks. Failures become plain text files in a folder under the
 * user's documents, written by the outer catch, the dispatcher handler and the app domain handler.
 */
using Ixbera.Main;

using System;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Threading;

using Application = Ixbera.Main.Application;

namespace Ixbera.View
{
    public static class AssemblyEntry
    {
        /// <summary>
        /// Assembly references used for registration: Base, Main and Interop go to the type
        /// database, and all four, including View, go to the console backend.
        /// </summary>
        private static class Component
        {
            public static Assembly Base = Ixbera.Base.AssemblyMetadata.Reference;
            public static Assembly Main = Ixbera.Main.AssemblyMetadata.Reference;
            public static Assembly Interop = Ixbera.Interop.AssemblyMetadata.Reference;
            public static Assembly View = AssemblyMetadata.Reference;
        }

        [STAThread]
        public static void Main()
        {
            // Subscribed before the try block, so any exception that goes unhandled on any thread
            // is still written to Domain.Error.log.
            AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;

            try
            {
                // Only this thread's formatting culture changes; its UI culture and other threads
                // keep their defaults.
                System.Threading.Thread.CurrentThread.CurrentCulture = System.Globalization.CultureInfo.GetCultureInfo("en");

                // Runs the static constructor of every exported Interop type now, in a fixed place
                // before the services below are created, rather than on first use.
                foreach (var exportedType in Ixbera.Interop.AssemblyMetadata.Reference.ExportedTypes)
                {
                    RuntimeHelpers.RunClassConstructor(exportedType.TypeHandle);
                }

                // The writer targets Documents\Ixbera\App.log and is kept in a local so the same
                // instance can be unregistered during teardown.
                var logFileWriter = new Base.LogFileWriter(CreateLogFilePath("App"));
                Base.Log.RegisterWriter(logFileWriter);

                Interop.Common.LogHelper.InstallPipes();
                Interop.AssemblyResources.SetNativeCallbacks();

                Base.Data.Persistence.TypeDatabase.LoadAssembly(Component.Base);
                Base.Data.Persistence.TypeDatabase.LoadAssembly(Component.Main);
                Base.Data.Persistence.TypeDatabase.LoadAssembly(Component.Interop);

                // Creating the WPF Application makes System.Windows.Application.Current refer to
                // it, which the later Exit subscription relies on.
                var baseApplication = new System.Windows.Application();
                var dataProvider = new Interop.Common.DataProvider();
                var graphicsEngine = new Interop.Engine.GraphicsEngine();
                var computationModule = new Interop.Analysis.ComputationModule();
                var modelingKernel = new Interop.Geometry.ModelingKernel();
                var userInterface = new UserInterface(baseApplication);
                var licenseProviderAccessor = new Interop.Common.Protection.LicenseProviderAccessor();
                var platformService = new PlatformService();

                // Must come before the console backend is read, because ConsoleManager is taken
                // from the initialized instance.
                Application.Instance.Initialize(platformService, licenseProviderAccessor, computationModule, dataProvider, graphicsEngine, modelingKernel, userInterface);

                Ixbera.Base.Scripting.IConsoleBackend consoleBackend = Application.Instance.ConsoleManager.Backend;
                consoleBackend.LoadAssembly(Component.Base);
                consoleBackend.LoadAssembly(Component.Main);
                consoleBackend.LoadAssembly(Component.Interop);
                consoleBackend.LoadAssembly(Component.View);

                // Exceptions during the setup above reach the outer catch; from here on, UI
                // dispatcher exceptions go to the handler instead.
                baseApplication.DispatcherUnhandledException += Current_DispatcherUnhandledException;

                Application.Instance.Startup();

                System.Windows.Application.Current.Exit += HandleApplicationExit;

                Ixbera.Main.Protection.Frontend.AuthenticationProcedure.Start(licenseProviderAccessor);
                // Blocks until the UI loop ends; everything after it is teardown.
                userInterface.Run(Application.Instance, new PrimaryWindow());

                Application.Instance.Shutdown();

                // Collecting and waiting here means finalizers run while the log writer, pipes and
                // native callbacks are still installed.
                GC.Collect();
                GC.WaitForPendingFinalizers();
                GC.WaitForFullGCComplete();

                Ixbera.Base.Log.UnregisterWriter(logFileWriter);

                Interop.Common.LogHelper.UninstallPipes();
                Interop.AssemblyResources.UnsetNativeCallbacks();
            }
            catch (Exception e)
            {
                // Only Message, Source and StackTrace are written, without inner exceptions, and
                // WriteAllText overwrites any earlier Main.Error.log.
                var message = "Unhandled exception in assembly entry." + "\n" +
                    e.Message + "\n" + e.Source + "\n" + e.StackTrace + "\n";
                System.IO.File.WriteAllText(CreateLogFilePath("Main.Error"), message);
            }
        }

        /// <summary>
        /// Writes Dispatcher.Error.log and shows a failure dialog with the same text. It then marks
        /// the exception handled, so the dispatcher keeps running instead of the application
        /// terminating.
        /// </summary>
        private static void Current_DispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            var message = "Unhandled exception in application dispatcher." + "\n" +
                e.Exception.Message + "\n" + e.Exception.Source + "\n" + e.Exception.StackTrace + "\n";
            System.IO.File.WriteAllText(CreateLogFilePath("Dispatcher.Error"), message);

            var modal = new Ixbera.Main.Binding.DialogFailure(message);
            modal.Open();

            e.Handled = true;
        }

        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject need not be an Exception; in that case only the heading line is
            // written. Either branch overwrites Domain.Error.log.
            if (!(e.ExceptionObject is Exception exception))
            {
                var message = "Unhandled exception in application domain." + "\n";
                System.IO.File.WriteAllText(CreateLogFilePath("Domain.Error"), message);
            }
            else
            {
                var message = "Unhandled exception in application domain." + "\n" +
                    exception.Message + "\n" + exception.Source + "\n" + exception.StackTrace + "\n";
                System.IO.File.WriteAllText(CreateLogFilePath("Domain.Error"), message);
            }
        }

        /// <summary>
        /// Builds a path in an Ixbera folder under the user's documents, creating the folder if it
        /// is missing. For example "App" becomes Documents\Ixbera\App.log.
        /// </summary>
        private static string CreateLogFilePath(string info)
        {
            var workingDir = System.Environment.GetFolderPath(System.Environment.SpecialFolder.Personal);
            var ixberaDir = System.IO.Path.Combine(workingDir, "Ixbera");

            if (System.IO.Directory.Exists(ixberaDir) == false)
            {
                System.IO.Directory.CreateDirectory(ixberaDir);
            }

            return System.IO.Path.Combine(ixberaDir, info + ".log");
        }

        /// <summary>
        /// Ends the authentication procedure that Main starts just before running the UI.
        /// </summary>
        private static void HandleApplicationExit(object sender, ExitEventArgs e)
        {
            Ixbera.Main.Protection.Frontend.AuthenticationProcedure.End();
        }
    }
}
