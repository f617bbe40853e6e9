//------------------------------------------------------------------------------
// Settings of RalnoVan: each property is a user setting with the default the code needs.
//------------------------------------------------------------------------------

namespace RalnoVan.Properties {

    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal sealed partial class Settings : global::System.Configuration.ApplicationSettingsBase {

        private static Settings defaultInstance = ((Settings)(global::System.Configuration.ApplicationSettingsBase.Synchronized(new Settings())));

        public static Settings Default {
            get {
                return defaultInstance;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool AutoMode {
            get {
                return ((bool)(this["AutoMode"]));
            }
            set {
                this["AutoMode"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool AutoStartWiFi {
            get {
                return ((bool)(this["AutoStartWiFi"]));
            }
            set {
                this["AutoStartWiFi"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Network")]
        public string ChannelGridContext {
            get {
                return ((string)(this["ChannelGridContext"]));
            }
            set {
                this["ChannelGridContext"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string ChannelsTableUserDescription {
            get {
                return ((string)(this["ChannelsTableUserDescription"]));
            }
            set {
                this["ChannelsTableUserDescription"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        public global::System.Collections.Generic.HashSet<long> CheckedWifi {
            get {
                return ((global::System.Collections.Generic.HashSet<long>)(this["CheckedWifi"]));
            }
            set {
                this["CheckedWifi"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1.0")]
        public string DBVersion {
            get {
                return ((string)(this["DBVersion"]));
            }
            set {
                this["DBVersion"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DensityClassicColorStyle {
            get {
                return ((bool)(this["DensityClassicColorStyle"]));
            }
            set {
                this["DensityClassicColorStyle"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DensityDisplayAverage {
            get {
                return ((bool)(this["DensityDisplayAverage"]));
            }
            set {
                this["DensityDisplayAverage"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DensityDisplayCurrent {
            get {
                return ((bool)(this["DensityDisplayCurrent"]));
            }
            set {
                this["DensityDisplayCurrent"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DensityDisplayDensity {
            get {
                return ((bool)(this["DensityDisplayDensity"]));
            }
            set {
                this["DensityDisplayDensity"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DensityDisplayMax {
            get {
                return ((bool)(this["DensityDisplayMax"]));
            }
            set {
                this["DensityDisplayMax"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DensityDisplayNetworks {
            get {
                return ((bool)(this["DensityDisplayNetworks"]));
            }
            set {
                this["DensityDisplayNetworks"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("True")]
        public bool DensityDisplayTransmitters {
            get {
                return ((bool)(this["DensityDisplayTransmitters"]));
            }
            set {
                this["DensityDisplayTransmitters"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int HeaderCheckboxCheckState {
            get {
                return ((int)(this["HeaderCheckboxCheckState"]));
            }
            set {
                this["HeaderCheckboxCheckState"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("False")]
        public bool IsUpdatingNetworks {
            get {
                return ((bool)(this["IsUpdatingNetworks"]));
            }
            set {
                this["IsUpdatingNetworks"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("5")]
        public int MaxClassifiersToDisplay {
            get {
                return ((int)(this["MaxClassifiersToDisplay"]));
            }
            set {
                this["MaxClassifiersToDisplay"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public double MinDBVersionSupported {
            get {
                return ((double)(this["MinDBVersionSupported"]));
            }
            set {
                this["MinDBVersionSupported"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string NetworkGraphViewUserDescription {
            get {
                return ((string)(this["NetworkGraphViewUserDescription"]));
            }
            set {
                this["NetworkGraphViewUserDescription"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string NetworksTableUserDescription {
            get {
                return ((string)(this["NetworksTableUserDescription"]));
            }
            set {
                this["NetworksTableUserDescription"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("0.05")]
        public float OutlineLowDensityIgnoreThreshold {
            get {
                return ((float)(this["OutlineLowDensityIgnoreThreshold"]));
            }
            set {
                this["OutlineLowDensityIgnoreThreshold"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("10")]
        public int OutlineNoiseFloorGap {
            get {
                return ((int)(this["OutlineNoiseFloorGap"]));
            }
            set {
                this["OutlineNoiseFloorGap"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("images")]
        public string ReportImagesDir {
            get {
                return ((string)(this["ReportImagesDir"]));
            }
            set {
                this["ReportImagesDir"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("news.html")]
        public string RssFilename {
            get {
                return ((string)(this["RssFilename"]));
            }
            set {
                this["RssFilename"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:8765/news.html")]
        public string RssRemotePath {
            get {
                return ((string)(this["RssRemotePath"]));
            }
            set {
                this["RssRemotePath"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("1")]
        public int RssUpdateDays {
            get {
                return ((int)(this["RssUpdateDays"]));
            }
            set {
                this["RssUpdateDays"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("60")]
        public int SweepsInClassifySweepCollection {
            get {
                return ((int)(this["SweepsInClassifySweepCollection"]));
            }
            set {
                this["SweepsInClassifySweepCollection"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("00:05:00")]
        public global::System.TimeSpan TimeSpan {
            get {
                return ((global::System.TimeSpan)(this["TimeSpan"]));
            }
            set {
                this["TimeSpan"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("http://127.0.0.1:8765/version.txt")]
        public string VersionUrl {
            get {
                return ((string)(this["VersionUrl"]));
            }
            set {
                this["VersionUrl"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("")]
        public string WaterfallViewUserDescription {
            get {
                return ((string)(this["WaterfallViewUserDescription"]));
            }
            set {
                this["WaterfallViewUserDescription"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("BaseViewName")]
        public string XmlAttribute_Report_BaseViewName {
            get {
                return ((string)(this["XmlAttribute_Report_BaseViewName"]));
            }
            set {
                this["XmlAttribute_Report_BaseViewName"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Type")]
        public string XmlAttribute_Report_Type {
            get {
                return ((string)(this["XmlAttribute_Report_Type"]));
            }
            set {
                this["XmlAttribute_Report_Type"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Block")]
        public string XmlTag_Report_Block {
            get {
                return ((string)(this["XmlTag_Report_Block"]));
            }
            set {
                this["XmlTag_Report_Block"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Description")]
        public string XmlTag_Report_Description {
            get {
                return ((string)(this["XmlTag_Report_Description"]));
            }
            set {
                this["XmlTag_Report_Description"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Image")]
        public string XmlTag_Report_Image {
            get {
                return ((string)(this["XmlTag_Report_Image"]));
            }
            set {
                this["XmlTag_Report_Image"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("TableContents")]
        public string XmlTag_Report_TableContents {
            get {
                return ((string)(this["XmlTag_Report_TableContents"]));
            }
            set {
                this["XmlTag_Report_TableContents"] = value;
            }
        }

        [global::System.Configuration.UserScopedSettingAttribute()]
        [global::System.Configuration.DefaultSettingValueAttribute("Title")]
        public string XmlTag_Report_Title {
            get {
                return ((string)(this["XmlTag_Report_Title"]));
            }
            set {
                this["XmlTag_Report_Title"] = value;
            }
        }
    }
}
