/*
 * Tests of the recent-files menu and the update check. The update tests serve a version document
 * of "name|version|url" lines through LocalServer and point the VersionUrl setting at it. They
 * write to shared settings, which is why they run in the "settings" collection.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using ChanUltraLight;
using RalnoVan.Versioning;
using Xunit;

namespace RalnoVan.Tests
{
    [Collection("settings")]
    public class MainFormUtilitiesTests
    {
        [Fact]
        public void RecentFilesAreListedInOrderWithTheirPathAsTag()
        {
            // Items are numbered from 1 in list order, with the path as text and as tag.
            ChanUltraLight.Properties.Settings.Default.RecentFiles = new StringCollection { "/a.sqlite", "/b.sqlite" };
            var menu = new ToolStripMenuItem { Enabled = false };
            MainFormUtilities.PopulateRecentFiles(menu);
            Assert.True(menu.Enabled);
            Assert.Equal("2. /b.sqlite", menu.DropDownItems[1].Text);
            Assert.Equal("/a.sqlite", menu.DropDownItems[0].Tag);
        }

        [Fact]
        public void NoRecentFilesGivesAnEmptyListAndLeavesTheMenuAsItWas()
        {
            // With no list, the menu is cleared and left disabled, and the setting is replaced by
            // an empty collection rather than staying null.
            ChanUltraLight.Properties.Settings.Default.RecentFiles = null;
            var menu = new ToolStripMenuItem { Enabled = false };
            menu.DropDownItems.Add("old");
            MainFormUtilities.PopulateRecentFiles(menu);
            Assert.Empty(menu.DropDownItems);
            Assert.False(menu.Enabled);
            Assert.NotNull(ChanUltraLight.Properties.Settings.Default.RecentFiles);
        }

        [Fact]
        public void AnAutomaticCheckBeforeTheNextCheckTimeDoesNothing()
        {
            // A check called with false while NextUpdateCheck is three days ahead must leave that
            // time untouched.
            DateTime next = DateTime.Now.AddDays(3);
            ChanUltraLight.Properties.Settings.Default.NextUpdateCheck = next;
            MainFormUtilities.CheckForUpdate(false, () => { });
            Assert.Equal(next, ChanUltraLight.Properties.Settings.Default.NextUpdateCheck);
        }

        [Fact]
        public void WithNoUpdateTheNextAutomaticCheckIsADayAway()
        {
            using (Serve("RalnoVan WiFiView|0.9.0.0|http://127.0.0.1/d"))
            {
                ChanUltraLight.Properties.Settings.Default.NextUpdateCheck = DateTime.MinValue;
                MainFormUtilities.CheckForUpdate(false, () => { });
                // One day from now, allowing an hour either way for timing.
                Assert.InRange(ChanUltraLight.Properties.Settings.Default.NextUpdateCheck, DateTime.Now.AddHours(23), DateTime.Now.AddHours(25));
            }
        }

        [Fact]
        public void ANewerVersionIsOfferedUnlessAnAutomaticCheckWasToldToIgnoreIt()
        {
            using (Serve("Other|9.0|x\nRalnoVan WiFiView|2.1.0.0|http://127.0.0.1/download"))
            {
                Assert.True(VersionInfo.CheckForAvailableUpdate("RalnoVan WiFiView", "", false));
                Assert.Equal("2.1.0.0", VersionInfo.LatestVersion);
                Assert.Equal("http://127.0.0.1/download", VersionInfo.DownloadUrl);
                Assert.False(VersionInfo.CheckForAvailableUpdate("RalnoVan WiFiView", "2.1.0.0", false));
                Assert.True(VersionInfo.CheckForAvailableUpdate("RalnoVan WiFiView", "2.1.0.0", true));
            }
        }

        [Fact]
        public void TheRunningVersionOrAnUnreachableDocumentOffersNothing()
        {
            // A document listing the running assembly's own version offers nothing.
            string running = typeof(VersionInfo).Assembly.GetName().Version.ToString();
            using (Serve("RalnoVan WiFiView|" + running + "|x"))
                Assert.False(VersionInfo.CheckForAvailableUpdate("RalnoVan WiFiView", "", true));
            // Port 1 on the loopback address refuses the connection; the check must return false
            // rather than throw.
            RalnoVan.Properties.Settings.Default.VersionUrl = "http://127.0.0.1:1/version.txt";
            Assert.False(VersionInfo.CheckForAvailableUpdate("RalnoVan WiFiView", "", true));
        }

        /// <summary>
        /// Serves the version document on a local port and points the setting at it.
        /// </summary>
        static IDisposable Serve(string document)
        {
            // Disposing the returned listener stops serving, but VersionUrl keeps pointing at its
            // address.
            string url;
            var server = LocalServer.Start(document, out url);
            RalnoVan.Properties.Settings.Default.VersionUrl = url;
            return server;
        }
    }
}
