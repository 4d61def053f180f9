/*
 * Holds one process-wide current culture behind a lazily created singleton. The first Instance
 * read seeds the culture, and SetCulture replaces it.
 */
namespace QuaroLix.Util
{
    public sealed class CultureHelper
    {
        private static volatile CultureHelper instance;
        private static object syncRoot = new object();
        /// <summary>
        /// Static, so every caller sees a replacement at once. It stays null until Instance is
        /// first read.
        /// </summary>
        private static CultureObject curCulture = null;

        private CultureHelper() { }

        public static CultureHelper Instance
        {
            get
            {
                // Double-checked lock: the outer test skips locking once the instance exists, and
                // the inner test stops two threads from both creating it.
                if (instance == null)
                {
                    lock (syncRoot)
                    {
                        if (instance == null)
                        {
                            instance = new CultureHelper();
                            // Seeds the culture from the thread's current UI culture, once.
                            curCulture = new CultureObject();
                        }
                    }
                }

                return instance;
            }
        }

        public CultureObject CultureObject
        {
            get { return curCulture; }
        }

        /// <summary>
        /// Replaces the shared object without locking. A null fullname throws inside the
        /// CultureObject constructor.
        /// </summary>
        public void SetCulture(string fullname)
        {
            curCulture = new CultureObject(fullname);
        }

    }
}
