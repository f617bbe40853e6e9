//------------------------------------------------------------------------------
// Settings of ChanUltraLight: each property is a user setting with the default the code needs.
//------------------------------------------------------------------------------

namespace ChanUltraLight.Properties {

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("2000-01-01")]
        public global::System.DateTime NextUpdateCheck {
            get {
                return ((global::System.DateTime)(this["NextUpdateCheck"]));
            }
            set {
                this["NextUpdateCheck"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string IgnoreUpdateVersion {
            get {
                return ((string)(this["IgnoreUpdateVersion"]));
            }
            set {
                this["IgnoreUpdateVersion"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("7")]
        public int DaysBetweenUpdateReminders {
            get {
                return ((int)(this["DaysBetweenUpdateReminders"]));
            }
            set {
                this["DaysBetweenUpdateReminders"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Collections.Specialized.StringCollection RecentFiles {
            get {
                return ((global::System.Collections.Specialized.StringCollection)(this["RecentFiles"]));
            }
            set {
                this["RecentFiles"] = value;
            }
        }
    }
}
