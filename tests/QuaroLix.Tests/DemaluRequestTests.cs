using QuaroLix.Client;
using Xunit;

namespace QuaroLix.Tests
{
    public class DemaluRequestTests
    {
        // Filled as Downloader.InitializeRequestInfo fills the two requests.
        private static RequestInfo WinPack(string appVersion, string osFlag)
        {
            return new RequestInfo
            {
                ServerHost = "updates.example",
                ApplicationName = "logipresentationlite",
                ApplicationVersion = appVersion,
                Brand = "calbelia",
                BusinessUnit = "controldevices",
                ProductName = "logilitewinpackage",
                ProductVersion = appVersion,
                ProductExtension = "zip",
                OsBit = "64",
                OsFlag = osFlag
            };
        }

        private static RequestInfo MacPack(string appVersion)
        {
            return new RequestInfo
            {
                ServerHost = "updates.example",
                ApplicationName = "logipresenterlite",
                ApplicationVersion = appVersion,
                Brand = "calbelia",
                BusinessUnit = "controldevices",
                ProductName = "logilitemacpackage",
                ProductVersion = appVersion,
                ProductExtension = "zip",
                OsBit = "64",
                OsFlag = "10.14.5"
            };
        }

        [Fact]
        public void DownloadLocations_AreTheLowerCasedPackagePaths()
        {
            var win = new DemaluRequest(WinPack("2.11-0", "_W7"));
            var mac = new DemaluRequest(MacPack("2.11-0"));

            Assert.True(win.IsValid());
            Assert.True(mac.IsValid());
            Assert.Equal("calbelia/controldevices/logipresentationlite/2.11-0/logilitewinpackage/2.11-0/_w7/64/logilitewinpackage.zip",
                win.CreateDownloadLocationWinPack());
            Assert.Equal("calbelia/controldevices/logipresenterlite/2.11-0/logipresenterlite/2.11-0/10.14.5/64/logilitemacpackage.zip",
                mac.CreateDownloadLocationMacPack());
        }

        [Fact]
        public void IsValid_IsFalseWhenAFieldIsMissing()
        {
            var info = WinPack("2.10-0", "w10");
            info.OsFlag = "";

            Assert.False(new DemaluRequest(info).IsValid());
        }
    }
}
