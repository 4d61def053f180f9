/*
 * Installs two zipped packages onto a destination drive and maintains the settings.json files
 * inside the installed folder. Install runs PrepareForInstallation and InstallationPackageExists,
 * then extracts both archives into one folder while zip_ExtractProgress moves MainVM's percentage
 * from the download share it already shows up to 100. Other members patch the installed JSON, copy
 * settings.json between the installed Software folder and a backup folder chosen by the App's
 * export mode, read the desktop app's registry entries, and stop running processes by signalling
 * named events and polling until none runs from DestinationRootPath. The install, patch, copy and
 * process checks all read DestinationRootPath, so it must be set before them.
 */
using Ionic.Zip;
using QuaroLix.ViewModel;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows;

namespace QuaroLix.Util
{
    /// <summary>
    /// Copies both packages into "GarlanixPresentation" under DestinationRootPath and edits its
    /// settings files. Paths are built by plain concatenation, so DestinationRootPath must end with
    /// a separator, e.g. "E:\\".
    /// </summary>
    public class Installer
    {
        /// <summary>
        /// Set to true only after both archives extract; nothing resets it, so a later failed
        /// Install returns false while this field stays true.
        /// </summary>
        public bool Result = false;
        public string RootFolderPath { get; set; }
        public string DestinationRootPath { get; set; }

        /// <summary>
        /// Full key name including the hive, as Registry.GetValue expects; GetValue returns null
        /// when the key or the value is absent.
        /// </summary>
        private string RegistryKeyPath = "HKEY_LOCAL_MACHINE\\SOFTWARE\\Calbelia\\GarlanixPresentation\\";

        public MainViewModel MainVM { get; set; }

        private int filesExtracted = 1;
        /// <summary>
        /// totalFilesToExtract is the entry count of both archives together; downloadProgress holds
        /// the percentage already shown when extraction began.
        /// </summary>
        private int deleteTryCount = 0, totalFilesToExtract = 0, downloadProgress = 0;

        private void zip_ExtractProgress(object sender, ExtractProgressEventArgs e)
        {
            // The library raises this event for several phases of each entry; counting only the
            // before-extract phase gives one step per entry.
            if (e.EventType != ZipProgressEventType.Extracting_BeforeExtractEntry)
                return;

            filesExtracted++;

            // A silent update has no view model; App counts its own percentage.
            if (MainVM == null)
                return;

            // While this is zero, the base is re-read from the view model, so a download share
            // already displayed becomes the starting point.
            if (downloadProgress == 0)
            {
                downloadProgress = MainVM.PercentageProgress;
            }

            // Scales extraction over the remaining range: with a base of 40, 200 entries and 50
            // extracted, (60*50)/200+40 = 55. When all entries are done it reaches exactly 100.
            // Integer division truncates.
            MainVM.PercentageProgress = ((100 - downloadProgress) * (filesExtracted)) / (totalFilesToExtract) + downloadProgress;
        }

        public bool Install()
        {
            App.Log.Info("Installer.Install called, just before the start");
            // && evaluates PrepareForInstallation first, so settings.json may already be deleted
            // by the time a missing package makes this branch fail.
            if (PrepareForInstallation() && InstallationPackageExists())
            {
                App.Log.Info("Installer.Install extracting the packages to the destination USB drive");
                // Both archives are opened before either is extracted and are disposed together
                // when the block ends; exceptions from reading or extracting are not caught here
                // and reach the caller.
                using (ZipFile zip1 = ZipFile.Read(RootFolderPath + "\\GarlanixPresentation.zip"))
                using (ZipFile zip2 = ZipFile.Read(RootFolderPath + "\\GarlanixPresentationMac.zip"))
                {
                    // Counts are summed up front so the progress denominator covers both archives
                    // across the two ExtractAll calls.
                    totalFilesToExtract = zip1.Count + zip2.Count;
                    filesExtracted = 0;

                    zip1.ExtractProgress += new EventHandler<ExtractProgressEventArgs>(zip_ExtractProgress);
                    // Both archives go into the same folder with silent overwrite, so a file
                    // present in both ends up as the copy from the second archive.
                    zip1.ExtractAll(this.DestinationRootPath + Constants.GarlanixPresentationFolder, ExtractExistingFileAction.OverwriteSilently);

                    zip2.ExtractProgress += new EventHandler<ExtractProgressEventArgs>(zip_ExtractProgress);
                    zip2.ExtractAll(this.DestinationRootPath + Constants.GarlanixPresentationFolder, ExtractExistingFileAction.OverwriteSilently);
                }

                Result = true;

                App.Log.Info("Installer.Install extracting the packages finished successfully");
            }
            else
            {
                App.Log.Warn("Installer.Install extracting the packages finished with errors");
                return false;
            }

            return Result;
        }

        /// <summary>
        /// Before installation, we need to delete the old files.
        /// </summary>
        /// <returns>
        /// True : delete successfully.
        /// False: Failed to delete.
        /// </returns>
        public bool PrepareForInstallation()
        {
            App.Log.Info("PrepareForInstallation called");
            // Path under Software itself, not the Software\Windows file that UpdateAnalyticsOption
            // edits.
            string jsonPath = DestinationRootPath + "GarlanixPresentation\\Software\\settings.json";

            // Outside update mode an existing settings.json is removed before extraction; every
            // path returns true, so this never stops Install by itself.
            if (File.Exists(jsonPath) && !((App)Application.Current).isUpdateMode)
            {
                File.Delete(jsonPath);
            }

            return true;
        }

        /// <summary>
        /// Check if all the package required to install exist.
        /// </summary>
        /// <returns></returns>
        public bool InstallationPackageExists()
        {
            App.Log.Info("InstallationPackageExists called, checking if all packages exist");
            // Export mode reads from %TEMP%\QuaroLix and otherwise from the installer's own
            // folder. BackupConfig and RestoreConfigFtomBackup use the same pair of folders.
            if (((App)Application.Current).isExportMode)
            {
                string appTempFolder = Path.Combine(Path.GetTempPath(), Constants.QuaroLix); //Other place for Source in Export mode
                if (File.Exists(Path.Combine(appTempFolder, Constants.GarlanixPresentationWinPackageName)) &&
                    File.Exists(Path.Combine(appTempFolder, Constants.GarlanixPresentationMacPackageName)))
                {
                    return true;
                }
            }
            else
            {
                string appFolder = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location); //Just use location where installer-App is
                if (File.Exists(Path.Combine(appFolder, Constants.GarlanixPresentationWinPackageName)) &&
                    File.Exists(Path.Combine(appFolder, Constants.GarlanixPresentationMacPackageName)))
                {
                    return true;
                }
            }

            App.Log.Warn("InstallationPackageExists failed, some packages are missing");
            return false;
        }

        public void PatchSettingsJSONFile()
        {
            PatchButtonTasks();
        }

        public void UpdateAnalyticsOption(bool AnaliticsOption)
        {
            App.Log.Info("UpdateAnalyticsOption called");
            try
            {
                string jsonPath = DestinationRootPath + "GarlanixPresentation\\Software\\Windows\\settings.json";
                // A missing file, invalid JSON or absent useroptions/useroption keys throws and is
                // only logged below, leaving the file untouched.
                string JSONtxt = File.ReadAllText(jsonPath);
                JObject jsonData = JObject.Parse(JSONtxt);

                JArray useroptionObjectList = (JArray)jsonData["useroptions"]["useroption"];
                foreach (JObject element in useroptionObjectList)
                {
                    // Only the first entry with this name is changed, and the value is stored as
                    // the string "1" or "0". If none matches, the file is still rewritten with the
                    // same data, reformatted.
                    if (element.Value<string>("_name") == "collectAnonymousData")
                    {
                        int value = (AnaliticsOption) ? 1 : 0;
                        element["_value"] = value.ToString();
                        break;
                    }
                }

                // File.CreateText truncates the existing file, so the whole JSON is written back,
                // indented.
                using (StreamWriter file = File.CreateText(jsonPath))
                {
                    var serializer = new Newtonsoft.Json.JsonSerializer();
                    serializer.Formatting = Newtonsoft.Json.Formatting.Indented;
                    serializer.Serialize(file, jsonData);
                }
                App.Log.Info("UpdateAnalyticsOption success");
            }
            catch (Exception ex)
            {
                App.Log.Error("UpdateAnalyticsOption error occured" + ex.Message);
            }

        }

        /// <summary>
        /// Patch next button by default to prevent loop event and crush
        /// </summary>
        public void PatchButtonTasks()
        {
            //0x6b503 - device id for garlanix spotlight
            //0x6b505 - device id for garlanix spotlight pro
            string jsonPath = DestinationRootPath + "GarlanixPresentation\\Software\\settings.json";
            // Unlike UpdateAnalyticsOption there is no try/catch: a missing file, bad JSON or a
            // missing device key throws to the caller, and a missing device key throws before
            // anything is written.
            string JSONtxt = File.ReadAllText(jsonPath);
            JObject jsonData = JObject.Parse(JSONtxt);

            JObject garlanixSpotlightConfig = (JObject)jsonData["0x6b503"];
            JObject garlanixSpotlightProConfig = (JObject)jsonData["0x6b505"];

            // Both device objects are edited in place inside jsonData, so serializing jsonData
            // afterwards writes the changes.
            PatchHoldNextButtonTask(ref garlanixSpotlightConfig);
            PatchHoldNextButtonTask(ref garlanixSpotlightProConfig);

            using (StreamWriter file = File.CreateText(jsonPath))
            {
                var serializer = new Newtonsoft.Json.JsonSerializer();
                serializer.Formatting = Newtonsoft.Json.Formatting.Indented;
                serializer.Serialize(file, jsonData);
            }
        }

        private void PatchHoldNextButtonTask(ref JObject device)
        {
            // Expects features.feature to be an array of objects; another shape makes the casts
            // throw.
            JArray featureObjectList = (JArray)device["features"]["feature"];

            foreach (JObject element in featureObjectList)
            {
                if (element.Value<string>("id") == "0x1b04") //id for the internal programing function look at keyconfig.txt in settings package for more id
                {
                    // Every matching control in every matching feature is changed, not just the
                    // first.
                    foreach (JObject control in element["controlids"]["controlid"])
                    {
                        if (control.Value<string>("id") == "0xda") //id for the next button
                        {
                            // The task's id, class and params are overwritten; any other fields of
                            // the task stay as they were.
                            control["task"]["id"] = "0xbc";
                            control["task"]["class"] = "donothing";
                            control["task"]["params"] = null;
                        }
                    }
                }
            }
        }

        public bool CheckRunedProcess()
        {
            // Returns true only when none of the six names has a process running from
            // DestinationRootPath; || stops at the first one found.
            if (ProcessIsRuned("laclient") ||
                ProcessIsRuned("GarlanixPresentationMgr") ||
                ProcessIsRuned("GarlanixPresentationUI") ||
                ProcessIsRuned("GarlanixPresentation") ||
                ProcessIsRuned("GarlanixPresentationOnboarding") ||
                 ProcessIsRuned("GarlanixPresentationUpdater"))
            {
                return false;
            }
            return true;
        }

        private bool ProcessIsRuned(string ProcName)
        {
            bool isIncludeIntallPath = false;
            Process[] processes = Process.GetProcessesByName(ProcName);

            if (processes.Length > 0) //process name found
            {
                foreach (Process process in processes)
                {
                    try //Different OS will return different error, so always put this in try-cath :)
                    {
                        // Substring test on the full executable path, so any path containing
                        // DestinationRootPath counts; a root of "E:\\" matches every process
                        // started from drive E.
                        if (process.MainModule.FileName.Contains(DestinationRootPath)) //check if this process from installed path
                        {
                            isIncludeIntallPath = true;    //found it is run from install path
                        }
                    }
                    catch (Exception ex)
                    {
                        // When the module path can't be read, that process is treated as not
                        // running from the install path.
                        App.Log.Error("CheckRunedProcess error occured" + ex.Message);
                        //Catch all exception because depend on OS version to got allow for access this part
                    }
                    // Each returned Process is disposed, including after a match, since the loop
                    // keeps going over all of them.
                    process.Dispose();
                }
            }
            return isIncludeIntallPath;
        }

        public bool CheckInstalledDesktopApp()
        {
            App.Log.Info("CheckInstalledDesktopApp called");
            bool result = false;
            // Both registry values must exist for the desktop app to count as installed.
            if (Registry.GetValue(RegistryKeyPath, "MainAppPath", null) != null &&
                Registry.GetValue(RegistryKeyPath, "version", null) != null)
            {
                result = true;
            }
            App.Log.Info("CheckInstalledDesktopApp finished with status=" + result.ToString());
            return result;
        }

        public string GetDesktopAppPath()
        {
            App.Log.Info("GetDesktopAppPath called");
            String result = "";
            String mainAppPath = "";
            String versionNumber = "";
            try
            {
                mainAppPath = (string)Registry.GetValue(RegistryKeyPath, "MainAppPath", null);
                versionNumber = (string)Registry.GetValue(RegistryKeyPath, "version", null);
                // For MainAppPath "C:\App" and version "2.0" this yields "C:\App\Software\2.0";
                // missing values concatenate as empty, giving "\Software\". A value that is not a
                // string throws at the cast and leaves result empty.
                result = mainAppPath + "\\Software\\" + versionNumber;
            }
            catch (Exception ex)
            {
                App.Log.Error("GetDesktopAppPath error occured" + ex.Message);
            }
            App.Log.Info("GetDesktopAppPath path=" + result);
            return result;
        }

        private void CopyConfigFile(string SourcePath, string DestinationPath, bool removeSourse = false)
        {
            App.Log.Info("CopyConfigFile called");
            // Only the top level of SourcePath is searched; a missing folder or missing
            // settings.json copies nothing and raises no error.
            if (Directory.Exists(SourcePath))
            {
                foreach (var file in new DirectoryInfo(SourcePath).GetFiles())
                {
                    if (file.Name == Constants.SettingsJson)
                    {
                        App.Log.Info("CopyConfigFile source path " + SourcePath);
                        string destinationFilePath = DestinationPath + "\\" + Constants.SettingsJson;
                        App.Log.Info("CopyConfigFile destination path " + destinationFilePath);
                        // Overwrites an existing destination file; the destination folder must
                        // already exist, and exceptions are not caught here.
                        file.CopyTo(destinationFilePath, true);

                        if(removeSourse)
                        {
                            file.Delete();
                        }    
                        break;
                    }
                }
            }
        }

        public void ExportConfig(string SourcePath)
        {
            App.Log.Info("ExportConfig called");
            // Only an empty string skips the copy; null goes on to CopyConfigFile, where
            // Directory.Exists returns false for it.
            if (SourcePath != "")
            {
                string destinationPath = DestinationRootPath + "GarlanixPresentation\\Software";
                CopyConfigFile(SourcePath, destinationPath);
            }
        }

        public void BackupConfig()
        {
            App.Log.Info("BackupConfig called");
            string destinationPath = String.Empty;
            if (((App)Application.Current).isExportMode)
            {
                destinationPath = Path.Combine(Path.GetTempPath(), Constants.QuaroLix);
            }
            else
            {
                destinationPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            }
            string sourcePath = DestinationRootPath + "GarlanixPresentation\\Software";
            // Copies the installed settings.json out; calling this before Install keeps a copy
            // that PrepareForInstallation would otherwise delete outside update mode.
            CopyConfigFile(sourcePath, destinationPath);
        }

        public void RestoreConfigFtomBackup()
        {
            App.Log.Info("RestoreConfigFtomBackup called");
            string sourcePath = String.Empty;
            if (((App)Application.Current).isExportMode)
            {
                sourcePath = Path.Combine(Path.GetTempPath(), Constants.QuaroLix);
            }
            else
            {
                sourcePath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
            }
            // Restores through ExportConfig, so the backup is copied into the installed Software
            // folder and is not removed from the backup folder.
            ExportConfig(sourcePath);
        }

        public bool ShutdownApp()
        {
            App.Log.Info("ShutdownApp called");
            App.Log.Info("ShutdownApp, preparing GlovalShutdownEven for GarlanixPresentationLite");
            // Names with the Global prefix are shared across sessions; a receiver sees the signal
            // only if it opened an event of exactly this name.
            string eventName1 = "Global\\LPresenterManagerLiteGlobal-{823931F7-452F-4644-8F71-5E1234403424}";
            string eventName2 = "Global\\GarlanixPresenterAppBrokerLiteGlobal-{826F36C6-D144-47E1-9FD3-6A244265042F}";
            SendShutdownEvent(eventName1);
            SendShutdownEvent(eventName2);
            int tryCount = 0;

            // Checks once, then up to 20 more times 500 ms apart, so it gives up after about 10
            // seconds and returns false if any listed process still runs from DestinationRootPath.
            bool isStopped = CheckRunedProcess();
            while (true)
            {
                if (isStopped || tryCount >= 20)
                {
                    break;
                }
                tryCount++;
                Thread.Sleep(500);
                isStopped = CheckRunedProcess();
            }
            if (!isStopped)
            {
                return false;
            }
            return true;
        }

        private void SendShutdownEvent(string eventName)
        {
            App.Log.Info("ShutdownApp, raising GlovalShutdownEven for GarlanixPresentationLite" + eventName);
            try
            {
                // The constructor opens the named event if it exists and creates it otherwise; Set
                // leaves a manual-reset event signalled until it is reset or every handle to it is
                // closed. Failures such as lacking rights for a Global name are logged and
                // swallowed, so ShutdownApp relies on its process polling.
                using (EventWaitHandle eventHandle = new EventWaitHandle(false, EventResetMode.ManualReset, eventName))
                {
                    App.Log.Info("Send shutdown event: " + eventName);
                    eventHandle.Set();
                }
            }
            catch (Exception ex)
            {
                App.Log.Error("ShutdownApp, raising GlovalShutdownEven for GarlanixPresentationLite error occured" + ex.Message);
            }
        }
    }
}
