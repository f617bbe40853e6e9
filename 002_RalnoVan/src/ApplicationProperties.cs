/*
 * Holds two process-wide settings in static fields: an application name, null until set, and a
 * trial flag that starts false.
 */
namespace RalnoVan
{
    public static class ApplicationProperties
    {
        private static string _applicationName;

        public static string ApplicationName
        {
            get { return _applicationName; }
            set { _applicationName = value; }
        }

        private static bool _isTrial = false;

        public static bool IsTrial
        {
            get { return _isTrial; }
            set { _isTrial = value; }
        }
    }
}
