/*
 * Holds the one main-application object, which stores the services a host passes in (platform,
 * license access, computation, data, graphics, modeling, user interface) and exposes them to the
 * rest of the program. The lazily created instance also registers itself in the base class, so
 * base-level callers reach the same object. Initialize must run before Startup, which reads the
 * command line, restores project options and may schedule a file to open once licensing completes.
 * Shutdown notifies subscribers before stopping tasks and graphics. Shared data is guarded by one
 * mutex, and feature checks compare license feature bits against requested masks.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using Ixbera.Base;
using Ixbera.Base.Async;
using Ixbera.Base.Binding;
using Ixbera.Base.Text;
using ProtectedLicense = Ixbera.Main.Protection.ILicenseSession;
using Ixbera.Main.Analysis;
using Ixbera.Main.Input;
using Ixbera.Main.Protection;
using Ixbera.Base.Scripting.Python;

namespace Ixbera.Main
{
    /// <summary>
    /// Hides the base class's Instance and UserInterface with versions typed for this class; the
    /// private constructor leaves Instance as the only way to get an object.
    /// </summary>
    public class Application : Base.Application
    {
        /// <summary>
        /// Stays null until Instance is first read.
        /// </summary>
        private static Application _instance = null;

        /// <summary>
        /// Multicast delegate behind the OnShutdown event; it is null while no handler is
        /// subscribed.
        /// </summary>
        private Action _onShutdown = null;
        private IPlatformService _platformService = null;
        private ILicenseProviderAccessor _licenseProviderAccessor = null;
        private IComputationModule _computationModule = null;
        private IDataProvider _dataProvider = null;
        private IGraphicsEngine _graphicsEngine = null;
        private IModelingKernel _modelingKernel = null;
        private IUserInterface _userInterface = null;
        /// <summary>
        /// Created in Initialize, so LockData, TryLockData and UnlockData rely on Initialize having
        /// run first.
        /// </summary>
        private Mutex _dataMutex = null;
        private EventQueue _dataEvents = null;

        public bool Running { get; private set; }
        public TaskQueue Tasks { get; }

        public new static Application Instance 
        { 
            get
            {
                if (_instance == null)
                {
                    _instance = new Application();
                    // Without this, code holding only the base type would not reach this object
                    // through the base Instance.
                    Base.Application.Instance = _instance; // register also into base class
                }

                return _instance;
            }
        }

        public ProductVersion Version => Ixbera.Main.AssemblyMetadata.Version;

        public static String About => string.Format
        (
            "{0}\n\n" +
            "Copyright (c) 2019-{1} Ixbera GmbH\n" +
            "All rights reserved.\n\n{2}",
            AssemblyMetadata.Version, DateTime.Now.Year,
            "This software is protected by copyright law and " +
            "international treaties. Unauthorized reproduction " +
            "or distribution of the software, or any part of it, " +
            "may result in severe civil and criminal penalties, " +
            "and will be prosecuted to the maximum extent " +
            "possible under the law."
        );

        /// <summary>
        /// Joins five fixed text pieces with blank lines between them.
        /// </summary>
        public static String Support => string.Format
        (
            "{0}\n\n" +
            "{1}\n\n" +
            "{2}\n\n" +
            "{3}\n\n" +
            "{4}",
            "Our international customer support is available on weekdays from " +
            "08:00 to 18:00 CET (Central European Time) for all technical " +
            "questions and problems. You can reach our service team by " +
            "telephone on",
            "+00 (0) 1234 567 89 00",
            "Please note that charges may be incurred by your network " +
            "provider. You can also send an email to",
            "support@ixbera.example",
            "and we will get back to you as soon as possible. For " +
            "questions about your license agreement or your customer " +
            "account, please contact the responsible sales representative " +
            "or our global sales department. You can visit\n\n" +
            "https://www.ixbera.example/company#contact\n\n" +
            "for more information."
        );

        public event Action OnShutdown
        {
            add => _onShutdown += value;
            remove => _onShutdown -= value;
        }

        public ArchiveManager ProjectManager { get; private set; } = null;
        public ConsoleManager ConsoleManager { get; private set; } = null;
        public override IPlatformService Platform => _platformService;
        public ProtectedLicense LicenseSession
        {
            // Returns null when no provider is current; _licenseProviderAccessor itself is set
            // only by Initialize.
            get
            {
                var accessor = _licenseProviderAccessor.Current;
                return accessor?.Session;
            }
        }
        public IComputationModule ComputationModule => _computationModule;
        public IDataProvider DataProvider => _dataProvider;
        public IGraphicsEngine GraphicsEngine => _graphicsEngine;
        public IModelingKernel ModelingKernel => _modelingKernel;
        public new IUserInterface UserInterface => _userInterface;
        public EventQueue DataEvents => _dataEvents;
        /// <summary>
        /// Forwards to the user interface, so this needs a user interface to have been passed to
        /// Initialize.
        /// </summary>
        public override ICoroutineClock DefaultClock => UserInterface.DefaultClock;

        public IMaterialDatabaseRoot MaterialDatabaseRoot { get; set; } = null;
        public MaterialDatabaseDefault DefaultMaterials { get; private set; } = null;

        public CommandMenu StartApp { get; private set; } = null;
        public CommandMenu StartFile { get; private set; } = null;

        /// <summary>
        ///  Determines if the license is valid to unlock additional features of the software.
        /// </summary>
        /// <returns> True if license is valid for this product, otherwise false. </returns>
        public Boolean HasDevelopmentLicense()
        {
            // With no session the answer is false; otherwise only the usage context decides, and
            // product features are not checked.
            var accessor = LicenseSession;
            if (accessor == null) return false;

            return (accessor.UsageContext == UsageContextCode.Development);
        }

        public void Startup()
        {
            this.Running = true;
            // ProjectManager is created in Initialize, so Startup must come after it.
            ParseCommandLineArguments();
            ProjectManager.RestoreOptions();
            ProjectManager.Refresh();
        }

        public void Shutdown()
        {
            // Handlers run first, while Running is still true and the task queue and graphics
            // engine are still alive.
            if (_onShutdown != null)
            {
                _onShutdown();
            }

            this.Running = false;
            Tasks.Dispose();
            GraphicsEngine.Shutdown();
        }

        public void LockData()
        {
            // Waits up to 5000 milliseconds; on timeout it logs and throws, so a caller never
            // continues without owning the lock. Each successful call must be paired with
            // UnlockData on the same thread.
            var result = _dataMutex.WaitOne(5000);

            if (result == false)
            {
                Log.Failure("Failed to lock on application data.");
                throw new Exception();
            }
        }

        public Boolean TryLockData()
        {
            // A zero timeout returns at once; true means the calling thread now owns the mutex and
            // must call UnlockData.
            var result = _dataMutex.WaitOne(0);
            return result;
        }

        public void UnlockData()
        {
            // System.Threading.Mutex throws here if the calling thread does not own the mutex.
            _dataMutex.ReleaseMutex();
        }

        public override void ShowInspectorPanel(IEntity entity)
        {
            UserInterface.ShowEntityDialog(entity);
        }

        public override Boolean CheckFeature(UInt64 featureSet)
        {
            // An empty mask asks for nothing, so it passes even without a license session.
            if (featureSet == 0) return true;

            if (LicenseSession == null)
            {
                return false;
            }

            // Every requested bit must be licensed. Example: a featureSet of 0b0110 with
            // ProductFeatures 0b0111 masks to 0b0110, giving true; with ProductFeatures 0b0100 it
            // masks to 0b0100, giving false.
            var result = ((UInt64)LicenseSession.ProductFeatures & featureSet) == featureSet;
            return result;
        }

        private void ParseCommandLineArguments()
        {
            // Index 0 holds the program path, so only the first real argument is looked at and any
            // further ones are ignored.
            var arguments = Environment.GetCommandLineArgs();

            if (arguments.Length > 1)
            {
                Log.Report("Parsing command line argument:\n--> " + arguments[1]);

                // A path that does not exist is only logged and nothing is opened.
                if (File.Exists(arguments[1]))
                {
                    // Running this as a coroutine lets Startup return without blocking while
                    // licensing is still pending.
                    Coroutine.Run(execution => OpenProjectOnStartupRoutine(execution, arguments[1]), "OpenProjectOnStartupRoutine");
                }
            }
        }

        private IEnumerator OpenProjectOnStartupRoutine(ICoroutineExecution execution, String filepath)
        {
            // Opening is deferred until a license id is assigned, so the project loads only after
            // licensing completes. The wait reads LicenseSession each time, and that session can
            // be null until a provider is current.
            yield return Coroutine.Wait(() => this.LicenseSession != null && this.LicenseSession.LicenseId != UniqueId.Nil);
            this.ProjectManager.BeginOpen(filepath, null, true);
        }

        public void Initialize
        (
            IPlatformService platformService,
            ILicenseProviderAccessor licenseProviderAccessor,
            IComputationModule computationModule,
            IDataProvider dataProvider,
            IGraphicsEngine graphicsEngine,
            IModelingKernel modelingKernel,
            IUserInterface userInterface
        )
        {
            _platformService = platformService;
            _licenseProviderAccessor = licenseProviderAccessor;

            // Built here and handed to ConsoleManager below, with log output turned on.
            var consoleBackend = new ConsoleBackend
            {
                ShowLogs = true,
            };

            _dataMutex = new Mutex();
            _dataEvents = new EventQueue();

            _computationModule = computationModule;
            _dataProvider = dataProvider;

            try
            {
                // The field is assigned before Initialize is called, so even if that call throws,
                // later calls such as Shutdown still reach the engine.
                _graphicsEngine = graphicsEngine;
                _graphicsEngine.Initialize();
            }
            catch (Exception e)
            {
                Log.Exception(e);
                // The failure is logged and not rethrown, so the remaining services are still set
                // up.
                Log.Failure("Unable to initialize the graphics engine.");
            }

            _modelingKernel = modelingKernel;

            try
            {
                _userInterface = userInterface;
            }
            catch (Exception e)
            {
                Log.Exception(e);
                Log.Failure("Unable to initialize the user interface.");
            }

            ProjectManager = new ArchiveManager();
            ConsoleManager = new ConsoleManager(consoleBackend);

            DefaultMaterials = new MaterialDatabaseDefault();
            // The default database's root is the starting value; the public setter lets other code
            // replace it later.
            MaterialDatabaseRoot = DefaultMaterials.Root;

            StartApp = new MenuStartApp();
            StartFile = new MenuStartFile();
        }

        private Application()
        {
            // Tasks is created here rather than in Initialize, so it exists as soon as Instance is
            // first read.
            Tasks = new TaskQueue(128);
        }
    }
}
