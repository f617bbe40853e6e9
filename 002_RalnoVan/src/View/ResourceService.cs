/*
 * A static wrapper around one ResourceManager for the assembly's embedded resource set. Initialize
 * must run before lookups; it creates the manager once, and repeat calls do nothing. GetString
 * fetches a format string and fills in its placeholders, returning the key itself when anything
 * throws. GetBitmap returns null when the object is missing or is not a Bitmap.
 */
using System.Drawing;
using System.Reflection;
using System.Resources;

namespace RalnoVan.View
{
    public static class ResourceService
    {
        #region Fields

        static ResourceManager _resourceManager;
        static bool _initialized = false;

        #endregion

        #region Properties

        public static bool IsInitialized
        {
            get
            {
                return _initialized;
            }
        }

        #endregion

        #region Methods

        public static void Initialize()
        {
            if (IsInitialized == false)
            {
                Assembly thisAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                string[] names = thisAssembly.GetManifestResourceNames();
                _resourceManager = new ResourceManager("RalnoVan.View.Resources.Resources", System.Reflection.Assembly.GetExecutingAssembly());
                _initialized = true;
            }
        }

        public static string GetString(string key, params object[] args)
        {
            string result;
            try
            {
                lock (_resourceManager)
                {
                    result = _resourceManager.GetString(key);
                }
                // A missing key yields null, not the key, because only exceptions reach the
                // fallback.
                if (result != null)
                    result = string.Format(result, args);
            }
            catch
            {
                // Called before Initialize, the lock on a null manager throws, so the key comes
                // back here.
                result = key;
            }

            return result;
        }

        public static Bitmap GetBitmap(string name)
        {
            Bitmap result = _resourceManager.GetObject(name) as Bitmap;
            return result;
        }

        #endregion
    }
}
