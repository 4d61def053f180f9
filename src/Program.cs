using System;
using System.Windows.Forms;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using System.Threading;
using System.Text.RegularExpressions;

namespace QuaroLix
{
    class Program
    {
        private static string _tempPath = Environment.GetEnvironmentVariable("TEMP") + @"\GarlanixLiteUpdater";
        /// <summary>
        /// The archive sits beside the extraction folder, not inside it, so clearing that folder
        /// before unpacking leaves the archive in place.
        /// </summary>
        private static string _zipPath = Environment.GetEnvironmentVariable("TEMP") + @"\GarlanixPresentationLite.zip";
        readonly static string _systemPath = Path.GetPathRoot(Environment.GetFolderPath(Environment.SpecialFolder.System));
        private static readonly string MUTEX_NAME = "GarlanixLiteInstaller";
        private static Mutex appMutex;
        private static bool hasMutex = false;

        [STAThread]
        static int Main(string[] args)
        {
            int r = 0;
            Program.SingleInstanceCheck();
            if (Program.ExtractZip())
            {
                r = Program.StartInstaller(args);
            }
            // Cleanup runs even when extraction failed, so partly written files are removed as
            // well.
            Program.RemoveTempFiles();
            return r;
        }

        private static void SingleInstanceCheck()
        {
            // The mutex is held for the life of the process through the static field. A second
            // copy exits with code 1 here, before it can touch or delete the running copy's
            // temporary files.
            appMutex = new Mutex(true, MUTEX_NAME, out hasMutex);
            if (!hasMutex)
            {
                Environment.Exit(1);
                return;
            }
        }

        private static bool ExtractZip()
        {
            try
            {
                if (IsFreeSpaceAvailable())
                {
                    Assembly myAssembly = Assembly.GetExecutingAssembly();
                    using (Stream myStream = myAssembly.GetManifestResourceStream("QuaroLix.Resource.GarlanixPresentation.zip"))
                    {
                        using (FileStream file = new FileStream(_zipPath, System.IO.FileMode.Create))
                        {
                            while (myStream.Position < myStream.Length)
                            {
                                byte[] buffer = new byte[myStream.Length];
                                myStream.Read(buffer, 0, (int)myStream.Length);
                                file.Write(buffer, 0, (int)myStream.Length);
                            }
                        }
                        myStream.Close();
                    }

                    if (Program.UnzipFile(_zipPath, _tempPath))
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        public static bool UnzipFile(string zipPath, string folderPath)
        {
            try
            {
                if (!File.Exists(zipPath))
                {
                    throw new FileNotFoundException();
                }

                // Clearing an existing folder first keeps files from an earlier run out of this
                // install.
                if (Directory.Exists(folderPath))
                {
                    Directory.Delete(folderPath, true);
                }

                Directory.CreateDirectory(folderPath);

                Type shellAppType = Type.GetTypeFromProgID("Shell.Application");
                dynamic shell = Activator.CreateInstance(shellAppType);
                // Shell.Application treats the archive as a folder. The destination must already
                // exist, which is why it is created above.
                Shell32.Folder destinationFolder = shell.NameSpace(folderPath);
                Shell32.Folder sourceFile = shell.NameSpace(zipPath);

                foreach (var file in sourceFile.Items())
                {
                    destinationFolder.CopyHere(file, 20); //20: no progress dialog, yes to all
                    //Parameters And Flags for Shell32.Folder.CopyHere method: https://docs.microsoft.com/en-us/windows/desktop/shell/folder-copyhere
                }

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        public static int StartInstaller(string[] args)
        {
            string parameters = string.Empty;
            try
            {
                // Arguments are joined with a trailing space, so ["/a","/b"] becomes "/a /b ". One
                // with a space, tab or quote is quoted so that the installer reads it back whole.
                for (int i = 0; i < args.Length; i++)
                {
                    parameters += args[i].IndexOfAny(new char[] { ' ', '\t', '"' }) < 0 ? args[i]
                        : "\"" + Regex.Replace(Regex.Replace(args[i], @"(\\*)""", @"$1$1\"""), @"(\\+)$", "$1$1") + "\"";
                    parameters += " ";
                }

                Process process = new Process();
                process.StartInfo.FileName = _tempPath + @"\QuaroLix.exe";
                process.StartInfo.Arguments = parameters;
                process.Start();
                // Waiting keeps the cleanup in Main from deleting files the installer is still
                // using.
                process.WaitForExit();

                return process.ExitCode;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                // -1 marks a failure to start or wait, as opposed to an exit code from the
                // installer.
                return -1;
            }
        }

        public static bool RemoveTempFiles()
        {
            try
            {
                if (Directory.Exists(_tempPath))
                {
                    Directory.Delete(_tempPath, true);
                }

                if (File.Exists(_zipPath))
                {
                    File.Delete(_zipPath);
                }

                return true;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

        public static bool IsFreeSpaceAvailable()
        {
            try
            {
                DriveInfo[] allDrives = DriveInfo.GetDrives();
                foreach (DriveInfo drive in allDrives)
                {
                    // Both values take the root form, such as "C:\", so a plain string compare
                    // matches.
                    if (drive.Name == _systemPath)
                    {
                        // The threshold is 50,000,000 bytes, about 47.7 MiB, which the message
                        // rounds to 50 Mb.
                        if (drive.AvailableFreeSpace >= 50000000)
                        {
                            return true;
                        }

                        MessageBox.Show("There is not enough of free space available on your system drive. Please free up at least 50 Mb, and try again", "QuaroLix", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
                // If no drive matches the system root, the result is false and no message is
                // shown.
                return false;
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
                return false;
            }
        }

    }
}
