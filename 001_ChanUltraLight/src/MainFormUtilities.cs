using System;
using System.Collections.ObjectModel;
using RalnoVan;
using RalnoVan.View;
using RalnoVan.Versioning;
using System.Linq;
using RalnoVan.Model;
using System.Windows.Forms;

namespace ChanUltraLight
{
    /// <summary>
    /// Stateless helpers that build the list of sweep presets a device supports, run the update
    /// check, look up a configuration by name and fill the recent-files menu.
    /// </summary>
    static class MainFormUtilities
    {
        /// <summary>
        /// Builds a fixed table of named presets for the given device and keeps only those the
        /// device can apply. The result follows this table's order, so reordering the entries
        /// reorders the returned collection.
        /// </summary>
        internal static Collection<ISweepSettings> FilterDeviceConfigs(Device device)
        {
            var presetSWCs = new Collection<ISweepSettings>
            {
                SweepSettingsFactory.CreateSettingsFromPresetConfig(device, @" 2.4 GHz DSSS 20dB", 300.0f, 348.0f, 187.5f, 214.268f),
                SweepSettingsFactory.CreateSettingsFromPresetConfig(device, @" 2.4 GHz OFDM 20dB", 391.0f, 463.839f, 285.645f, 300.0f),
                SweepSettingsFactory.CreateSettingsFromPresetConfig(device, @" 863-870 MHz FHSS 30dB", 862.0f, 870.2f, 38.0f, 53.4f),
                SweepSettingsFactory.CreateSettingsFromPresetConfig(device, @" 902-928MHz FHSS 30dB", 902.0f, 928.0f, 102.0f, 125.0f),
                SweepSettingsFactory.CreateSettingsFromPresetConfig(device, @" 802.11g/n, 20MHz Wide Channels, 2.4G-band", 2400.0f, 2483.5f, 333.3f, 200.0f),
                SweepSettingsFactory.CreateSettingsFromPresetConfig(device, @" 802.11b/g/n, 20MHz Wide Channels, 2.4G-band", 2400.0f, 2495.0f, 333.3f, 200.0f),
                SweepSettingsFactory.CreateSettingsFromPresetConfig(device, @" 802.11n, 40MHz Wide Channels, 5G-band", 5160.0f, 5835.0f, 1497.07f, 428.0f),
                SweepSettingsFactory.CreateSettingsFromPresetConfig(device, @" 802.11n, 40MHz Wide Channels, 5G-lower band", 5150.0f, 5350.0f, 748.535f, 428.0f),
                SweepSettingsFactory.CreateSettingsFromPresetConfig(device, @" 802.11n, 40MHz Wide Channels, 5G-mid band", 5470.0f, 5725.0f, 1122.07f, 428.0f),
                SweepSettingsFactory.CreateSettingsFromPresetConfig(device, @" 802.11n, 40MHz Wide Channels, 5G-high band", 5725.0f, 5835.0f, 375.0f, 428.0f),
                SweepSettingsFactory.CreateSettingsFromPresetConfig(device, @" 802.11b/g, 22MHz Wide Channels, 2.4G-Ch_1", 2400.0f, 2424.0f, 100.0f, 65.0f),
                SweepSettingsFactory.CreateSettingsFromPresetConfig(device, @" 802.11b/g, 22MHz Wide Channels, 2.4G-Ch_2", 2405.0f, 2429.0f, 100.0f, 65.0f),
                SweepSettingsFactory.CreateSettingsFromPresetConfig(device, @" 802.11b/g, 22MHz Wide Channels, 2.4G-Ch_3", 2410.0f, 2434.0f, 100.0f, 65.0f),
                SweepSettingsFactory.CreateSettingsFromPresetConfig(device, @" 802.11b/g, 22MHz Wide Channels, 2.4G-Ch_4", 2415.0f, 2439.0f, 100.0f, 65.0f),
                SweepSettingsFactory.CreateSettingsFromPresetConfig(device, @" 802.11b/g, 22MHz Wide Channels, 2.4G-Ch_5", 2420.0f, 2444.0f, 100.0f, 65.0f),
                SweepSettingsFactory.CreateSettingsFromPresetConfig(device, @" 802.11b/g, 22MHz Wide Channels, 2.4G-Ch_6", 2425.0f, 2449.0f, 100.0f, 65.0f),
                SweepSettingsFactory.CreateSettingsFromPresetConfig(device, @" 802.11b/g, 22MHz Wide Channels, 2.4G-Ch_7", 2430.0f, 2454.0f, 100.0f, 65.0f),
                SweepSettingsFactory.CreateSettingsFromPresetConfig(device, @" 802.11b/g, 22MHz Wide Channels, 2.4G-Ch_8", 2435.0f, 2459.0f, 100.0f, 65.0f),
                SweepSettingsFactory.CreateSettingsFromPresetConfig(device, @" 802.11b/g, 22MHz Wide Channels, 2.4G-Ch_9", 2440.0f, 2464.0f, 100.0f, 65.0f),
                SweepSettingsFactory.CreateSettingsFromPresetConfig(device, @" 802.11b/g, 22MHz Wide Channels, 2.4G-Ch_10", 2445.0f, 2469.0f, 100.0f, 65.0f),
                SweepSettingsFactory.CreateSettingsFromPresetConfig(device, @" 802.11b/g, 22MHz Wide Channels, 2.4G-Ch_11", 2450.0f, 2474.0f, 100.0f, 65.0f),
                SweepSettingsFactory.CreateSettingsFromPresetConfig(device, @" 802.11b/g, 22MHz Wide Channels, 2.4G-Ch_12", 2455.0f, 2479.0f, 100.0f, 65.0f),
                SweepSettingsFactory.CreateSettingsFromPresetConfig(device, @" 802.11b/g, 22MHz Wide Channels, 2.4G-Ch_13", 2460.0f, 2484.0f, 100.0f, 65.0f),
                SweepSettingsFactory.CreateSettingsFromPresetConfig(device, @" 802.11b/g, 22MHz Wide Channels, 2.4G-Ch_14", 2472.0f, 2496.0f, 100.0f, 65.0f),
            };

            return FilterDeviceConfigs(presetSWCs, device);
        }

        /// <summary>
        /// A preset is kept if any band the device reports accepts it. If MyNumBands is zero or no
        /// band fits, the preset is dropped, and an empty input gives an empty collection. Example:
        /// with two bands where a config fits only band 1, index 0 fails, index 1 passes, and the
        /// config is added once.
        /// </summary>
        internal static Collection<ISweepSettings> FilterDeviceConfigs(Collection<ISweepSettings> presetConfigs, Device device)
        {
            var configs = new Collection<ISweepSettings>();
            var deviceCapabilities = device.MyDeviceCapabilities;
            foreach (var config in presetConfigs)
            {
                for (int bandIndex = 0; bandIndex < deviceCapabilities.MyNumBands; bandIndex++)
                {
                    // CanBeAppliedToDevice takes no band argument, so the band under test is
                    // passed through this shared capabilities object. The loop does not restore
                    // the earlier index, so the device is left on the band that matched or the
                    // last band tried.
                    deviceCapabilities.MyBandIndex = bandIndex;
                    if (!config.CanBeAppliedToDevice()) continue;
                    configs.Add(config);
                    // Stopping at the first fitting band keeps a preset that fits several bands
                    // from being added more than once.
                    break;
                }
            }
            return configs;
        }

        /// <summary>
        /// Automatic checks are skipped until NextUpdateCheck has passed, while a user-initiated
        /// check always proceeds. The complete callback runs only after the download URL has been
        /// opened.
        /// </summary>
        internal static void CheckForUpdate(bool userInitiated, Action complete)
        {
            if (Properties.Settings.Default.NextUpdateCheck > DateTime.Now &&
                !userInitiated) { return; }

            // IgnoreUpdateVersion comes from an earlier Ignore answer, so a skipped release is
            // passed back to the availability check.
            if (VersionInfo.CheckForAvailableUpdate(
                ResourceService.GetString( @"SpectraApplicationName"),
                Properties.Settings.Default.IgnoreUpdateVersion,
                userInitiated))
            {
                // OK opens the download and then runs complete. Cancel postpones automatic checks
                // by DaysBetweenUpdateReminders days. Ignore stores LatestVersion as the version
                // to skip. Any other result leaves the settings unchanged.
                switch (VersionInfo.ShowUpdateDialog())
                {
                    case DialogResult.OK:
                        try
                        {
                            // If Process.Start throws Win32Exception, control jumps past
                            // complete.Invoke, so the callback does not run.
                            System.Diagnostics.Process.Start(VersionInfo.DownloadUrl);
                            complete.Invoke();
                        }
                        catch (System.ComponentModel.Win32Exception) { }
                        break;
                    case DialogResult.Cancel:
                        Properties.Settings.Default.NextUpdateCheck = DateTime.Now + TimeSpan.FromDays(Properties.Settings.Default.DaysBetweenUpdateReminders);
                        break;
                    case DialogResult.Ignore:
                        Properties.Settings.Default.IgnoreUpdateVersion = VersionInfo.LatestVersion;
                        break;
                    default:
                        break;
                }
            }
            else
            {
                // With no update found, the next automatic check is pushed back one day. For
                // example, a check at 10:00 today means automatic checks are skipped until 10:00
                // tomorrow.
                Properties.Settings.Default.NextUpdateCheck = DateTime.Now + TimeSpan.FromDays(1);

                // Only a check the user asked for gets a confirmation message, so automatic checks
                // stay silent.
                if (userInitiated)
                {
                    DialogResult result = MessageBox.Show(ResourceService.GetString("SpectraYouHaveLatestVersion"));
                }
            }
        }

        /// <summary>
        /// Device configs are searched before recent ones, so when a name is in both lists the
        /// device config wins, and within each list the first match wins. It returns null when
        /// neither list holds the name. string.Equals here is ordinal and case-sensitive.
        /// </summary>
        internal static ISweepSettings GetConfigByName(string name, Collection<ISweepSettings> myDeviceConfigs, Collection<ISweepSettings> myRecentConfigs)
        {
            var config = myDeviceConfigs.FirstOrDefault(t => t.MyName.Equals(name)) ?? myRecentConfigs.FirstOrDefault(t => t.MyName.Equals(name));
            return config;
        }

        internal static void PopulateRecentFiles(ToolStripMenuItem target)
        {
            // The submenu is rebuilt from scratch on every call, so earlier entries never pile up.
            target.DropDownItems.Clear();
            // A missing setting is replaced by an empty collection so later code can add to it.
            // The early return leaves Enabled as it was.
            if (Properties.Settings.Default.RecentFiles == null)
            {
                Properties.Settings.Default.RecentFiles = new System.Collections.Specialized.StringCollection();
                return; // Empty, don't bother adding
            }

            int i = 1;
            foreach (string filename in Properties.Settings.Default.RecentFiles)
            {
                // Entries are numbered from 1 in stored order, and the bare filename is kept in
                // Tag without the number. For example, the second entry shows "2. report.csv" with
                // Tag "report.csv".
                var recentFileMenuItem = new ToolStripMenuItem(i++ + @". " + filename) { Tag = filename, DisplayStyle = ToolStripItemDisplayStyle.Text };
                target.DropDownItems.Add(recentFileMenuItem);
            }
            // The menu is enabled only when at least one entry was added, so an empty stored list
            // disables it.
            target.Enabled = (target.DropDownItems.Count > 0);
        }
    }
}
