/*
 * Builds two update request descriptions, one per package platform, then downloads both packages
 * and reports success only if both requests are valid and both downloads succeed. Download runs
 * the steps in the needed order: InitializeRequestInfo must fill the RequestInfo fields before
 * SendRequestAsync wraps them.
 */
namespace QuaroLix.Util
{
    using System;
    using System.Threading.Tasks;
    using QuaroLix.Client;
    using Microsoft.Win32;

    public class Downloader
    {
        public string appVersion = "2.10-0";
        public string prodVersion = "2.10-0";
        private RequestInfo requestInfoWinPack;
        private RequestInfo requestInfoMacPack;
        private DemaluRequest demaluRequestWinPack;
        private DemaluRequest demaluRequestMacPack;
        private Demalu demaluWinPack;
        private Demalu demaluMacPack;

        /// <summary>
        /// Both requests share the same version fields. Changes to appVersion or prodVersion must
        /// happen before this call to take effect.
        /// </summary>
        public void InitializeRequestInfo()
        {
            this.requestInfoWinPack = new RequestInfo();
            requestInfoWinPack.ServerHost = "updates.example";
            requestInfoWinPack.ApplicationName = "logipresentationlite";
            requestInfoWinPack.ApplicationVersion = appVersion;
            requestInfoWinPack.Brand = "calbelia";
            requestInfoWinPack.BusinessUnit = "controldevices";
            requestInfoWinPack.ProductName = "logilitewinpackage";
            requestInfoWinPack.ProductVersion = prodVersion;
            requestInfoWinPack.ProductExtension = "zip";
            // Reflects the running Windows installation, unlike the second request's fixed values
            // below.
            requestInfoWinPack.OsBit = Environment.Is64BitOperatingSystem ? "64" : "32";
            requestInfoWinPack.OsFlag = GetOsName();

            this.requestInfoMacPack = new RequestInfo();
            requestInfoMacPack.ServerHost = "updates.example";
            requestInfoMacPack.ApplicationName = "logipresenterlite";
            requestInfoMacPack.ApplicationVersion = appVersion;
            requestInfoMacPack.Brand = "calbelia";
            requestInfoMacPack.BusinessUnit = "controldevices";
            requestInfoMacPack.ProductName = "logilitemacpackage";
            requestInfoMacPack.ProductVersion = prodVersion;
            requestInfoMacPack.ProductExtension = "zip";
            requestInfoMacPack.OsBit = "64";
            requestInfoMacPack.OsFlag = "10.14.5";
        }

        /// <summary>
        /// Recreates all four request objects on every call. Calling this before
        /// InitializeRequestInfo passes null RequestInfo objects to the DemaluRequest constructors.
        /// </summary>
        public async Task<bool> SendRequestAsync()
        {
            this.demaluRequestWinPack = new DemaluRequest(this.requestInfoWinPack);
            this.demaluWinPack = new Demalu(this.demaluRequestWinPack);

            this.demaluRequestMacPack = new DemaluRequest(this.requestInfoMacPack);
            this.demaluMacPack = new Demalu(this.demaluRequestMacPack);

            // If either request fails IsValid, neither download starts.
            bool validRequest = this.demaluRequestWinPack.IsValid() && this.demaluRequestMacPack.IsValid();
            if (validRequest)
            {
                // The downloads run one after another, and the second one starts even when the
                // first returns false.
                bool downloadWinPackSuccess = await this.demaluWinPack.DownloadWinPackageAsync();
                bool downloadMacPackSuccess = await this.demaluMacPack.DownloadMacPackageAsync();
                return downloadWinPackSuccess && downloadMacPackSuccess;
            }

            return false;
        }

        /// <summary>
        /// Returns true only when both packages succeeded.
        /// </summary>
        public async Task<bool> Download()
        {
            this.InitializeRequestInfo();
            bool downloadSuccess = await this.SendRequestAsync();
            return downloadSuccess;
        }

        /// <summary>
        /// Produces the OsFlag value from registry data first, then from Environment.OSVersion.
        /// </summary>
        private static string GetOsName()
        {
            var os = Environment.OSVersion;
            // The using statement covers the if below. A missing key skips straight to the version
            // switch.
            using (RegistryKey osRegKey = Registry.LocalMachine.OpenSubKey(
                    @"SOFTWARE\Microsoft\Windows NT\CurrentVersion"))
            if (osRegKey != null)
            {
                var productName = (string)osRegKey.GetValue("ProductName");
                // A product name starting "Windows 10" can still be build 22000 or later, which is
                // reported as "w11".
                if (productName.StartsWith("Windows 10"))
                {
                    string buildNumber = (string)osRegKey.GetValue("CurrentBuild");

                    var buildMajor = 0;
                    if(!string.IsNullOrEmpty(buildNumber))
                    {
                        // A failed parse leaves buildMajor at 0. Then neither test below matches,
                        // and control falls through to the version switch.
                        int.TryParse(buildNumber, out buildMajor);
                    }

                    if (buildMajor != 0 && buildMajor < 22000)
                    {
                        return "w10";
                    }
                    else if (buildMajor != 0 && buildMajor >= 22000)
                    {
                        return "w11";
                    }
                }
                else if (productName.StartsWith("Windows 11"))
                {
                    return "w11";
                }
            }

            // Example: version 6.3 formats as "6.3" and returns "w81". Any pair not listed returns
            // "Unknown".
            switch (string.Format("{0}.{1}", os.Version.Major, os.Version.Minor))
            {
                case "10.0":
                    return "w10";
                case "6.3":
                    return "w81";
                case "6.2":
                    return "_w8";
                case "6.1":
                    return "_w7";
                default:
                    return "Unknown";
            }
        }
    }
}
