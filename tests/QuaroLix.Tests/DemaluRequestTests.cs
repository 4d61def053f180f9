/*
 * Builds download requests from package fields and checks the path they produce and their validity
 * check. The expected path joins brand, business unit, application name and version, product name
 * and version, OS flag and bit size, then the product name with its extension, all lower-cased.
 */
using QuaroLix.Client;
using Xunit;

namespace QuaroLix.Tests
{
    public class DemaluRequestTests
    {
        // Filled as Downloader.InitializeRequestInfo fills the Windows and the Mac request.
        private static RequestInfo Request(string applicationName, string productName, string version, string osFlag)
        {
            // The application and product versions both receive the same value, which is why
            // "2.11-0" appears twice in each expected path.
            return new RequestInfo
            {
                ServerHost = "updates.example",
                ApplicationName = applicationName,
                ApplicationVersion = version,
                Brand = "calbelia",
                BusinessUnit = "controldevices",
                ProductName = productName,
                ProductVersion = version,
                ProductExtension = "zip",
                OsBit = "64",
                OsFlag = osFlag
            };
        }

        [Fact]
        public void DownloadLocations_AreTheLowerCasedPackagePaths()
        {
            var win = new DemaluRequest(Request("logipresentationlite", "logilitewinpackage", "2.11-0", "_W7"));
            var mac = new DemaluRequest(Request("logipresenterlite", "logilitemacpackage", "2.11-0", "10.14.5"));

            Assert.True(win.IsValid());
            Assert.True(mac.IsValid());
            // Only the OS flag needs case folding in this request: "_W7" becomes "_w7", and every
            // other field is already lower-case.
            Assert.Equal("calbelia/controldevices/logipresentationlite/2.11-0/logilitewinpackage/2.11-0/_w7/64/logilitewinpackage.zip",
                win.CreateDownloadLocationWinPack());
            Assert.Equal("calbelia/controldevices/logipresenterlite/2.11-0/logilitemacpackage/2.11-0/10.14.5/64/logilitemacpackage.zip",
                mac.CreateDownloadLocationMacPack());
        }

        [Fact]
        public void IsValid_IsFalseWhenAFieldIsMissing()
        {
            var info = Request("logipresentationlite", "logilitewinpackage", "2.10-0", "w10");
            // An empty string, not only null, is enough to make the request invalid.
            info.OsFlag = "";

            Assert.False(new DemaluRequest(info).IsValid());
        }
    }
}
