/*
 * Checks how the shared CultureHelper.Instance and a freshly built CultureObject turn culture
 * names into full name, language and culture codes. The first test reuses one helper, so each
 * assertion reads the state left by the SetCulture call just before it.
 */
using System.Globalization;
using QuaroLix.Util;
using Xunit;

namespace QuaroLix.Tests
{
    public class CultureTests
    {
        [Fact]
        public void SetCulture_TakesTwoPartAndOnePartNames()
        {
            CultureHelper.Instance.SetCulture("de-AT");
            var two = CultureHelper.Instance.CultureObject;
            // A two-part name splits at the hyphen and the region is lower-cased, so "de-AT" gives
            // "de" and "at".
            Assert.Equal(("de-AT", "de", "at"), (two.FullNameCode, two.LanguageCode, two.CultureCode));

            CultureHelper.Instance.SetCulture("FR");
            var one = CultureHelper.Instance.CultureObject;
            // A one-part name is lower-cased and repeated as the region, so "FR" becomes "fr-fr".
            Assert.Equal(("fr-fr", "fr", "fr"), (one.FullNameCode, one.LanguageCode, one.CultureCode));

            // Any other form keeps what the UI culture gave.
            var fromUi = new CultureObject();
            CultureHelper.Instance.SetCulture("zh-Hant-TW");
            var three = CultureHelper.Instance.CultureObject;
            Assert.Equal((fromUi.FullNameCode, fromUi.LanguageCode), (three.FullNameCode, three.LanguageCode));
        }

        [Fact]
        public void UiCulture_SwapsNorwegianAndFoldsHongKongIntoTaiwan()
        {
            // The UI culture is state of the running thread, so it is put back in finally to keep
            // other tests unaffected.
            var saved = CultureInfo.CurrentUICulture;
            try
            {
                CultureInfo.CurrentUICulture = new CultureInfo("nb-NO");
                var norwegian = new CultureObject();
                Assert.Equal(("no-nb", "no", "nb"), (norwegian.FullNameCode, norwegian.LanguageCode, norwegian.CultureCode));

                CultureInfo.CurrentUICulture = new CultureInfo("zh-HK");
                var hongKong = new CultureObject();
                Assert.Equal(("zh-tw", "zh", "tw"), (hongKong.FullNameCode, hongKong.LanguageCode, hongKong.CultureCode));
            }
            finally
            {
                CultureInfo.CurrentUICulture = saved;
            }
        }
    }
}
