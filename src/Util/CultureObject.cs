/*
 * Splits a culture name into lowercase language and region codes, taken either from the thread's
 * UI culture or from a given name.
 */
namespace QuaroLix.Util
{
    using System.Threading;

    public class CultureObject
    {
        /// <summary>
        /// fullname language-region
        /// </summary>
        public string FullNameCode { get; private set; }
        /// <summary>
        /// two-letter language code (ISO 639-1)
        /// </summary>
        public string LanguageCode { get; private set; }
        /// <summary>
        /// two-letter country code (ISO 3166)
        /// </summary>
        public string CultureCode { get; private set; }
        
        public CultureObject()
        {
            var thread = Thread.CurrentThread;
            var culture = thread.CurrentUICulture;

            // Example: "en-US" gives LanguageCode "en" and CultureCode "us". A neutral "en" has no
            // region, so CultureCode repeats "en".
            var codes = culture.Name.Split('-');
            FullNameCode = culture.Name;
            LanguageCode = codes[0].ToLowerInvariant();
            CultureCode = codes.Length > 1 ? codes[1].ToLowerInvariant() : LanguageCode;

            // Example: "nb-NO" splits into "nb" and "no". The codes are swapped, giving
            // FullNameCode "no-nb", LanguageCode "no" and CultureCode "nb".
            if (LanguageCode.Equals("nb") || LanguageCode.Equals("nn"))
            {
                // Deal with old language code
                FullNameCode = string.Format("{0}-{1}", CultureCode, LanguageCode);
                string temp = LanguageCode;
                LanguageCode = CultureCode;
                CultureCode = temp;
            }
            else
            {
                // Example: "zh-HK" becomes CultureCode "tw" and FullNameCode "zh-tw".
                if (LanguageCode.Equals("zh") && CultureCode.Equals("hk"))
                {
                    CultureCode = "tw";
                    FullNameCode = string.Format("{0}-{1}", LanguageCode, CultureCode);
                }
            }
        }

        /// <summary>
        /// Runs the thread-culture constructor first, so a name with three or more parts keeps
        /// those thread values.
        /// </summary>
        public CultureObject(string fullname)
            : this()
        {
            var codes = fullname.Split('-');
            // FullNameCode keeps the caller's casing here, so "en-US" stays "en-US" while both
            // codes become lowercase.
            if (codes.Length == 2)
            {
                this.FullNameCode = fullname;
                this.LanguageCode = codes[0].ToLowerInvariant();
                this.CultureCode = codes[1].ToLowerInvariant();
            }
            else if (codes.Length == 1)
            {
                // Example: "DE" gives both codes "de" and FullNameCode "de-de".
                this.LanguageCode = this.CultureCode = codes[0].ToLowerInvariant();
                this.FullNameCode = string.Format("{0}-{1}", this.CultureCode, this.LanguageCode);
            }
        }
    }
}
