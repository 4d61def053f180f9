/*
 * Runs the program as either a windowed app or a silent updater. The static constructor logs
 * unhandled exceptions and the startup version. Application_Startup reads the command-line
 * switches into the mode fields and takes a named mutex so that only one instance goes on. It then
 * applies any "lc:" culture and either shows MainWindow or starts SilentInstall. The silent path
 * downloads a package, backs up the config, stops the running app, installs on a pool thread, then
 * restores the config and shuts down. A DispatcherTimer prints a percentage counter, and
 * completion waits for that counter to pass 100 and for the install to succeed.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;

using log4net;

using QuaroLix.Util;

// log4net reads its section of QuaroLix.exe.config when the first logger (App.Log) is created.
[assembly: log4net.Config.XmlConfigurator]

namespace QuaroLix
{
    public partial class App : Application
    {
        /// <summary>
        /// A static field initializer, so the logger exists before the static constructor body
        /// calls Log.Info.
        /// </summary>
        public static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// The switch flags are set when an argument exactly equals the matching Constants value,
        /// using a case-sensitive ordinal comparison.
        /// </summary>
        public bool isSilentMode = false;
        public bool isExportMode = false;
        public bool IsTestMode = false;
        public bool isUpdateMode = false;

        /// <summary>
        /// Holds the text after the first '=' of the install-path argument, and is required in
        /// silent mode.
        /// </summary>
        public string installPath = "";
        /// <summary>
        /// Defaults that the app-version argument overwrites together; both are passed on to
        /// Downloader.
        /// </summary>
        public string appVersion = "2.10-0";
        public string prodVersion = "2.10-0";

        /// <summary>
        /// Its Tick handler is attached only in InitializeTimer, which SilentInstall calls.
        /// </summary>
        private DispatcherTimer percentageTextChangeTimer = new DispatcherTimer();
        /// <summary>
        /// Counter the timer advances on the UI thread and WaitForCompletion polls from a pool
        /// thread; it ends at 101 when the timer stops.
        /// </summary>
        private int number = 0;
        Installer installer;

        /// <summary>
        /// Kept in a field for the life of the process so the named mutex stays owned.
        /// </summary>
        Mutex appMutex;
        /// <summary>
        /// False when another process already created the mutex name, meaning another instance is
        /// running.
        /// </summary>
        bool hasMutex;

        static App()
        {
            // register global exception catcher for background thread
            AppDomain.CurrentDomain.UnhandledException += UnhandledException_Handler;
            // This local hides the instance field appVersion, which a static constructor cannot
            // reach.
            string appVersion = GetFileVersion();

            if (Debugger.IsAttached)
            {
                // Under a debugger the four-part assembly version replaces the three-part file
                // version in the startup log line.
                appVersion = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
            Log.Info("Startup (" + appVersion + ") ==========================");
        }

        public static string GetFileVersion()
        {
            var assemblyVersion = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string fileVersion = string.Format("{0}.{1}.{2}", assemblyVersion.FileMajorPart, assemblyVersion.FileMinorPart, assemblyVersion.FileBuildPart);
            return fileVersion;
        }

        public static string GetAppVersion()
        {
            var assemblyVersion = FileVersionInfo.GetVersionInfo(System.Reflection.Assembly.GetExecutingAssembly().Location);
            string fileVersion = string.Format("{0}.{1}", assemblyVersion.FileMajorPart, assemblyVersion.FileMinorPart);
            return fileVersion;
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            // Every argument is tested against every switch, so for a repeated value argument the
            // last one wins.
            foreach (string arg in e.Args)
            {
                if (string.Equals(arg, Constants.SilentMode))
                {
                    isSilentMode = true;
                }
                if (string.Equals(arg, Constants.ExportMode))
                {
                    isExportMode = true;
                }
                if (string.Equals(arg, Constants.TestMode))
                {
                    IsTestMode = true;
                }
                if (string.Equals(arg, Constants.UpdateMode))
                {
                    isUpdateMode = true;
                }

                if (arg.StartsWith(Constants.InstallPath))
                {
                    // For an argument such as prefix=C:\Apps this yields C:\Apps. An argument with
                    // the prefix but no '=' throws IndexOutOfRangeException here.
                    installPath = arg.Split('=')[1];
                }
                if (arg.StartsWith(Constants.AppVersion))
                {
                    appVersion = arg.Split('=')[1];
                    prodVersion = appVersion;
                }
            }

            Log.Info("CommandLine arguments recieved:");
            Log.Info("Silent mode: " + isSilentMode.ToString());
            Log.Info("Export mode: " + isExportMode.ToString());
            Log.Info("Update mode: " + isUpdateMode.ToString());
            Log.Info("Install path: " + installPath);
            Log.Info("App version: " + appVersion);

            // Passing initiallyOwned true makes this process own the mutex only when the call
            // creates it, which hasMutex reports.
            appMutex = new Mutex(true, Constants.MUTEX_NAME, out hasMutex);
            if (!hasMutex)
            {
                Log.Info(string.Format("Mutex '{0}' already exists - exiting", Constants.MUTEX_NAME));
                Shutdown();
                // Shutdown only requests exit, so the return stops the rest of startup from
                // running.
                return;
            }

            string culture = string.Empty;
            foreach (var arg in e.Args)
            {
                Log.Info(string.Format("Command-line arguments received by App: {0}", arg));
                // The "lc:" prefix is matched case-insensitively, and a later lc argument
                // overrides an earlier one.
                if (arg.StartsWith("lc:", StringComparison.InvariantCultureIgnoreCase))
                {
                    var parts = arg.Split(':');
                    if (1 < parts.Length)
                    {
                        // This is the formatting we would expect ISO 639-1 lc: eg. "lc:en, lc:fr, lc:de, lc:ru ... "
                        culture = parts[1];
                        CultureHelper.Instance.SetCulture(parts[1]);
                        Log.Info(string.Format("Command-line culture over-ride set to {0}", parts[1]));
                    }
                }
            }
            // An empty culture leaves the thread cultures unchanged, but the WPF language override
            // still runs before any window is created.
            CongfigureLocalization(culture);

            // create the UI window
            if (!isSilentMode)
            {
                Log.Info("The mode is not export, loading MainWindow");
                var oWindow = new MainWindow();
                oWindow.Show();
            }
            else
            {
                // --- Silence mode for update ---

                if (string.IsNullOrEmpty(installPath))
                {
                    MessageBox.Show("Missing required paramter 'installpath'", "GarlanixPresentationLite Uppdate", MessageBoxButton.OK, MessageBoxImage.Hand);
                    Shutdown();
                    return;
                }
                // SilentInstall is async void, so Application_Startup returns while the update is
                // still running.
                SilentInstall(installPath);
            }
        }

        private void percentageTextChangeTimer1_Tick(object sender, EventArgs e)
        {
            // Prints 1% to 100%, then stops the timer on the 101st tick, about 30.3 s after Start.
            number++;
            if (number < 101)
            {
                Console.WriteLine(number + "%");
            }
            if (number == 101)
            {
                percentageTextChangeTimer.Stop();
            }
        }

        private void InitializeTimer()
        {
            // Each call adds the handler again, so it relies on SilentInstall calling it once per
            // process.
            percentageTextChangeTimer.Tick += percentageTextChangeTimer1_Tick;
            percentageTextChangeTimer.Interval = new TimeSpan(0, 0, 0, 0, 300);
        }

        private async void SilentInstall(string installPath)
        {
            // The download runs on a pool thread, and the await resumes on the UI thread through
            // the WPF synchronization context.
            bool downloaded = await DownloadInstallationPackage();
            if (downloaded)
            {
                InitializeTimer();
                // Resets the counter so the 30-second progress run starts from zero.
                number = 0;
                percentageTextChangeTimer.Start();
                installer = new Installer();
                // The source is the folder of the running executable, and the target is the
                // install-path argument.
                installer.RootFolderPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                installer.DestinationRootPath = installPath;
                // The backup must come before ShutdownApp and Install, because InstallComplete
                // restores it afterward.
                installer.BackupConfig();
                await Task.Delay(500);

                // If the running app cannot be stopped, nothing is installed and the updater exits
                // with a message.
                if (installer.ShutdownApp())
                {
                    // Install runs off the UI thread so the dispatcher keeps firing timer ticks
                    // during installation.
                    await Task.Run(Install);
                    if (installer.Result)
                    {
                        // When the counter is exactly 100, completion happens at once. Otherwise
                        // WaitForCompletion waits until it passes 100.
                        if (number == 100)
                        {
                            InstallComplete();
                        }
                        else
                        {
                            await Task.Run(WaitForCompletion);
                        }
                    }
                    else
                    {
                        MessageBox.Show("Something went wrong, please try to update GarlanixPresentationLite later", "GarlanixPresentationLite Update", MessageBoxButton.OK, MessageBoxImage.Hand);
                        Log.Warn("Installation incomplete, errors occured while installing packages");
                        Application.Current.Shutdown();
                    }
                }
                else
                {
                    MessageBox.Show("Something went wrong, please try to update GarlanixPresentationLite later", "GarlanixPresentationLite Update", MessageBoxButton.OK, MessageBoxImage.Hand);
                    Log.Warn("Installation incomplete, GarlanixPresentor App can't be stop");
                    Application.Current.Shutdown();
                }
            }
            else
            {
                MessageBox.Show("There is a problem with internet connection, please check it and try to update GarlanixPresentationLite later", "GarlanixPresentationLite Update", MessageBoxButton.OK, MessageBoxImage.Hand);
                Log.Warn("Installation incomplete, errors occured while downloading packages");
                Application.Current.Shutdown();
            }
        }

        async Task<bool> DownloadInstallationPackage()
        {
            var downloader = new Downloader();
            downloader.appVersion = appVersion;
            downloader.prodVersion = prodVersion;
            bool result = await Task.Run(() => downloader.Download());
            return result;
        }

        bool Install()
        {
            return installer.Install();
        }

        private async Task WaitForCompletion()
        {
            do
            {
                // Polls every 500 ms and exits only when the counter has reached 101 and
                // installer.Result is true.
                await Task.Delay(500);
            }
            while (number <= 100 || !installer.Result);

            // WaitForCompletion runs on a pool thread. InstallComplete shuts the application down,
            // so it is marshalled back to the UI thread.
            await Application.Current.Dispatcher.BeginInvoke(
                new Action(InstallComplete));
        }

        private void InstallComplete()
        {
            // Puts back the configuration saved by BackupConfig before the application exits.
            installer.RestoreConfigFtomBackup();
            Log.Info("Installation complated");
            Application.Current.Shutdown();
        }

        private static void UnhandledException_Handler(object sender, UnhandledExceptionEventArgs args)
        {
            // log unhandled exceptions
            Log.Fatal(args.ExceptionObject as Exception);
        }

        private void CongfigureLocalization(string culture)
        {
            InitializeCultures(culture);
            var ci = CultureHelper.Instance.CultureObject;
            // Sets the default Language of every FrameworkElement to the current culture's IETF
            // tag, which is why it runs after InitializeCultures and before MainWindow exists.
            FrameworkElement.LanguageProperty.OverrideMetadata(typeof(FrameworkElement), new FrameworkPropertyMetadata(System.Windows.Markup.XmlLanguage.GetLanguage(System.Globalization.CultureInfo.CurrentCulture.IetfLanguageTag)));
        }

        public void InitializeCultures(string culture)
        {
            Log.Debug("Thread.CurrentThread.CurrentCulture " + Thread.CurrentThread.CurrentCulture);
            // A whitespace-only or empty culture keeps the culture the thread started with.
            if (!string.IsNullOrWhiteSpace(culture))
            {
                UpdateCurrentCulture(culture);
                UpdateCurrentUiCulture(culture);
            }
        }

        /// <summary>
        /// Update CurrentCulture.
        /// Warning: do not set Region/Country eg. en-US, instead set only the language as per ISO eg. "en"
        /// </summary>
        public bool UpdateCurrentCulture(string culture)
        {
            if (String.IsNullOrEmpty(culture))
            {
                return false;
            }

            // An unrecognised culture name makes the CultureInfo constructor throw
            // CultureNotFoundException, which startup does not catch.
            Thread.CurrentThread.CurrentCulture = new CultureInfo(culture);
            Log.Debug("UpdateCurrentCulture - Thread.CurrentThread.CurrentCulture " + Thread.CurrentThread.CurrentCulture);
            return true;
        }

        /// <summary>
        /// Update CurrentUICulture.
        /// Warning: do not set Region/Country eg. en-US, instead set only the language as per ISO eg. "en"
        /// </summary>
        public bool UpdateCurrentUiCulture(string culture)
        {
            if (String.IsNullOrEmpty(culture))
            {
                return false;
            }

            // Sets the UI culture, which drives resource lookup, separately from the formatting
            // culture set above.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo(culture);
            return true;
        }

    }
}
