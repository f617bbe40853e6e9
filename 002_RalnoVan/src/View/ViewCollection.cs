using RalnoVan.Controller;
using RalnoVan.HTML;
using RalnoVan.Model.WiFi;
using RalnoVan.Properties;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

namespace RalnoVan.View
{
    /// <summary>
    /// Maintains a list of all views for easy management
    /// </summary>
    public sealed class ViewCollection : List<ChanalyzerBaseView>, IDisposable
    {
        private WiSpyController _myWispyController;
        private OverviewUnit _myOverviewUnit;
        private NetworkGraphUnit _myNetworkGraphUnit;
        private NetworkGridUnit _myNetworkGridUnit;
        private ChannelGridUnit _myChannelGridUnit;
        /// <summary>
        /// Indicates that the collection of all views has changed
        /// </summary>
        public event EventHandler<EventArgs> ViewCollectionChangedEvent;
        private DeviceFinderUnit _myDeviceFinderUnit;
        private OutlineUnit _myOutlineUnit;
        private HtmlUnit _myHtmlUnit;
        private HtmlUnit _myShowcaseHtmlUnit;

        /// <summary>
        /// Create a new view collection, that will be used for management of all views by the AP-Grid ViewManager widget.
        /// </summary>
        public ViewCollection()
        {
            // The news panel is added before the showcase panel, so it comes first in the list.
            AddRssUnit();

            MyShowcaseHtmlUnit = new HtmlUnit("ShowcasePopup.rtf", "http://localhost/cgi-bin/WiSPYServer.exe/HTMLData?type=popup&ap=1", ReportType.Showcase, "http://localhost/cgi-bin/WiSPYServer.exe/HTMLData?type=popup&ap=1");
            this.Add(MyShowcaseHtmlUnit);
        }

        /// <summary>
        /// Gets or sets the controller responsible for communication with the spectrum analyzer device
        /// </summary>
        public WiSpyController MyWispyController
        {
            get { return _myWispyController; }
            set
            {
                //if we have an existing controller, clean up some things that are dependent on it.
                if (_myWispyController != null)
                {
                    // The old controller's panels are closed before the controller itself is
                    // disposed, so no panel is left using a disposed controller.
                    DisposeWiSpyControllerDependentUnits();
                    _myWispyController.Dispose();
                }

                _myWispyController = value;

                //if we just connected to a new controller, construct some new things that are dependent on it.
                if (_myWispyController != null)
                {
                    // A null value only tears down the dependent panels; a non-null value rebuilds
                    // all four and raises ViewCollectionChangedEvent.
                    ConstructWiSpyControllerDependentUnits();
                }
            }
        }

        /// <summary>
        /// Gets or sets the density view that contains all spectrum graph displays for this view collection
        /// </summary>
        public OverviewUnit MyOverviewUnit
        {
            get { return _myOverviewUnit; }
            set
            {
                if (_myOverviewUnit != null)
                {
                    // Each link of ApCheckedEvent is made by whichever of the two panels is set
                    // second, so each setter first unhooks the old handler and then hooks the new
                    // one, to avoid duplicate or stale handlers.
                    if (MyNetworkGridUnit != null)
                    {
                        MyNetworkGridUnit.ApCheckedEvent -=
                            _myOverviewUnit.NetworkGridUnit_ApCheckedEvent;
                    }
                    // The previous overview panel is closed here, so assigning a new one also ends
                    // the old one.
                    _myOverviewUnit.Close();
                }
                _myOverviewUnit = value;

                if (_myOverviewUnit != null)
                {
                    if (MyNetworkGridUnit != null)
                    {
                        MyNetworkGridUnit.ApCheckedEvent +=
                            _myOverviewUnit.NetworkGridUnit_ApCheckedEvent;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the network graph that contains WiFi network graph for this view collection
        /// </summary>
        public NetworkGraphUnit MyNetworkGraphUnit
        {
            get { return _myNetworkGraphUnit; }
            set
            {
                if (_myNetworkGraphUnit != null)
                {
                    if (MyNetworkGridUnit != null)
                    {
                        _myNetworkGridUnit.ApCheckedEvent -=
                            MyNetworkGraphUnit.NetworkGridUnit_ApCheckedEvent;
                    }
                }
                _myNetworkGraphUnit = value;
                if (_myNetworkGraphUnit != null)
                {
                    if (MyNetworkGridUnit != null)
                    {
                        _myNetworkGridUnit.ApCheckedEvent +=
                            MyNetworkGraphUnit.NetworkGridUnit_ApCheckedEvent;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the network grid view that contains WiFi network grid for this view collection
        /// </summary>
        public NetworkGridUnit MyNetworkGridUnit
        {
            get { return _myNetworkGridUnit; }
            set
            {
                if (_myNetworkGridUnit != null)
                {
                    // Handlers of the overview and graph panels are moved from the old grid to the
                    // new grid, so the links survive when the grid is replaced.
                    if (MyOverviewUnit != null)
                    {
                        _myNetworkGridUnit.ApCheckedEvent -=
                            MyOverviewUnit.NetworkGridUnit_ApCheckedEvent;
                    }
                    if (MyNetworkGraphUnit != null)
                    {
                        _myNetworkGridUnit.ApCheckedEvent -=
                            MyNetworkGraphUnit.NetworkGridUnit_ApCheckedEvent;
                    }
                }

                _myNetworkGridUnit = value;

                if (_myNetworkGridUnit != null)
                {
                    if (MyOverviewUnit != null)
                    {
                        _myNetworkGridUnit.ApCheckedEvent +=
                            MyOverviewUnit.NetworkGridUnit_ApCheckedEvent;
                    }
                    if (MyNetworkGraphUnit != null)
                    {
                        _myNetworkGridUnit.ApCheckedEvent +=
                            MyNetworkGraphUnit.NetworkGridUnit_ApCheckedEvent;
                    }
                }
            }
        }

        /// <summary>
        /// Gets or sets the device finder view that contains device finder for this view collection
        /// </summary>
        public DeviceFinderUnit MyDeviceFinderUnit
        {
            get { return _myDeviceFinderUnit; }
            set { _myDeviceFinderUnit = value; }
        }

        /// <summary>
        /// Get or set the outline overlay view that contains the outliner for this view collection
        /// </summary>
        public OutlineUnit MyOutlineUnit
        {
            get { return _myOutlineUnit; }
            set { _myOutlineUnit = value; }
        }

        /// <summary>
        /// Get or set the channel grid overlay view that contains the channel grid for this view collection
        /// </summary>
        public ChannelGridUnit MyChannelGridUnit
        {
            get { return _myChannelGridUnit; }
            set
            {
                // A null value only clears the field, so a closed panel is not kept or closed again.
                if (value == null)
                {
                    _myChannelGridUnit = null;
                    return;
                }
                _myChannelGridUnit = value;

                // MyWispyController must be set before this setter is called with a panel.
                MyWispyController.MyChannelGridUnit = _myChannelGridUnit;
            }
        }

        /// <summary>
        /// Get or set the HTML view
        /// </summary>
        public HtmlUnit MyHtmlUnit
        {
            get { return _myHtmlUnit; }
            set { _myHtmlUnit = value; }
        }

        /// <summary>
        /// Get or set the Show Case view
        /// </summary>
        public HtmlUnit MyShowcaseHtmlUnit
        {
            get { return _myShowcaseHtmlUnit; }
            set { _myShowcaseHtmlUnit = value; }
        }

        private void InvokeViewCollectionChangedEvent()
        {
            if (ViewCollectionChangedEvent != null)
            {
                ViewCollectionChangedEvent(this, new EventArgs());
            }
        }

        /// <summary>
        /// Tells the overview unit to clear the transmission map
        /// </summary>
        /// <param name="sender">the object sending this event</param>
        /// <param name="e">the event data</param>
        public void NetworkInterfaceSelectorToolstrip_NetworkScanStartEvent(object sender, EventArgs e)
        {
            if (MyOverviewUnit != null)
            {
                if (MyOverviewUnit.MyDensityView != null)
                {
                    MyOverviewUnit.MyDensityView.ClearAccessPoints();
                    // The flag is written both to the density view and to the saved settings, so
                    // the setting follows the latest scan state.
                    MyOverviewUnit.MyDensityView.IsUpdatingNetworks = true;
                    Settings.Default.IsUpdatingNetworks = true;
                }
            }
        }

        /// <summary>
        /// Tells the overview unit to clear the transmission map
        /// </summary>
        /// <param name="sender">the object sending this event</param>
        /// <param name="e">the event data</param>
        public void NetworkInterfaceSelectorToolstrip_NetworkScanStopEvent(object sender, EventArgs e)
        {
            if (MyOverviewUnit != null)
            {
                if (MyOverviewUnit.MyDensityView != null)
                {
                    MyOverviewUnit.MyDensityView.ClearAccessPoints();
                    MyOverviewUnit.MyDensityView.IsUpdatingNetworks = false;
                    Settings.Default.IsUpdatingNetworks = false;
                }
            }
        }

        /// <summary>
        /// Add a view to the view collection. The collection maintains a list of
        /// all view that can be added to a ViewManager.
        /// </summary>
        /// <param name="v">the view class to add</param>
        new public void Add(ChanalyzerBaseView v)
        {
            base.Add(v);
        }

        /// <summary>
        /// Remove all view from the view collection
        /// </summary>
        public void Dispose()
        {
            //break event links
            if (MyNetworkGridUnit != null &&
                MyOverviewUnit != null)
            {
                MyNetworkGridUnit.ApCheckedEvent -=
                    MyOverviewUnit.NetworkGridUnit_ApCheckedEvent;
            }

            // The analyzer-dependent panels are torn down first, then the network panels and the
            // news panel.
            DisposeWiSpyControllerDependentUnits();

            if (MyNetworkGridUnit != null)
            {
                this.Remove(MyNetworkGridUnit);
                MyNetworkGridUnit.Dispose();
            }

            if (MyNetworkGraphUnit != null)
            {
                this.Remove(MyNetworkGraphUnit);
                MyNetworkGraphUnit.Close();
                MyNetworkGraphUnit.Dispose();
            }

            if (MyHtmlUnit != null)
            {
                this.Remove(MyHtmlUnit);
                MyHtmlUnit.Dispose();
            }
        }

        /// <summary>
        /// Each panel is removed from the list before it is closed, and then its property is
        /// cleared so the event links are undone.
        /// </summary>
        private void DisposeWiSpyControllerDependentUnits()
        {
            if (MyOverviewUnit != null)
            {
                this.Remove(MyOverviewUnit);
                MyOverviewUnit.Close();
                MyOverviewUnit = null;
            }
            if (MyDeviceFinderUnit != null)
            {
                this.Remove(MyDeviceFinderUnit);
                MyDeviceFinderUnit.Close();
                MyDeviceFinderUnit = null;
            }
            if (MyOutlineUnit != null)
            {
                this.Remove(MyOutlineUnit);
                MyOutlineUnit.Close();
                MyOutlineUnit = null;
            }
            if (MyChannelGridUnit != null)
            {
                this.Remove(MyChannelGridUnit);
                MyChannelGridUnit.Close();
                MyChannelGridUnit = null;
            }
            // Raised even when no panel was present, so listeners must handle an unchanged
            // collection.
            InvokeViewCollectionChangedEvent();
        }




        /// <summary>
        /// The overview panel is set before it is added, so its setter can hook it to an existing
        /// network grid.
        /// </summary>
        private void ConstructWiSpyControllerDependentUnits()
        {
            MyOverviewUnit = new OverviewUnit(MyWispyController);
            this.Add(MyOverviewUnit);
            MyOverviewUnit.DisplayTransmittersButton = true;

            MyDeviceFinderUnit = new DeviceFinderUnit(MyWispyController);
            this.Add(MyDeviceFinderUnit);
            MyOutlineUnit = new OutlineUnit(MyWispyController);
            this.Add(MyOutlineUnit);

            MyChannelGridUnit = new ChannelGridUnit(MyWispyController);
            this.Add(MyChannelGridUnit);

            InvokeViewCollectionChangedEvent();
        }

        /// <summary>
        /// Construct network controller dependent views
        /// </summary>
        public void ConstructNetworkControllerDependentUnits()
        {
            // The grid is set before the graph, so the graph setter finds the grid and hooks
            // itself to its ApCheckedEvent.
            MyNetworkGridUnit = new NetworkGridUnit();
            this.Add(MyNetworkGridUnit);

            MyNetworkGraphUnit = new NetworkGraphUnit();
            this.Add(MyNetworkGraphUnit);

            InvokeViewCollectionChangedEvent();
        }

        /// <summary>
        /// Clear the network dependent units
        /// </summary>
        public void ClearNetworkOverlays()
        {
            // Both network panels must exist here; call ConstructNetworkControllerDependentUnits
            // first.
            MyNetworkGridUnit.MyDataModel.Clear();
            MyNetworkGraphUnit.ClearLines();
            if (MyOverviewUnit != null)
            {
                MyOverviewUnit.MyDensityView.ClearAccessPoints();
            }
        }

        private void AddRssUnit()
        {
            //get a string that represents the rss folder path
            string path = Path.GetTempPath() + "{418C7E38-E233-496E-A71B-C12F39112050}" + Path.DirectorySeparatorChar;
            //get a string that represents the full path to the current rss feed
            string rssFile = path + Settings.Default.RssFilename;

            //build around the edges of rss
            bool haveRss = false;
            try
            {
                // On first run, or after the temp folder has been cleared, the panel is built from
                // the bundled file and the bundled files are copied into the folder. haveRss
                // forces a download at once.
                if (!File.Exists(rssFile))
                {
                    MyHtmlUnit = new HtmlUnit(@"{1DCD2691-CD2F-49FE-A830-C12EE78AB173}.txt", "{904DAF02-4B92-4566-95ED-4A8461DB11B0}", ReportType.News, "{601E62AD-9D07-4510-A8E8-20B50D82941A}");
                    // CreateDirectory does nothing if the folder already exists, so this is also
                    // safe on later runs.
                    DirectoryInfo dir = Directory.CreateDirectory(path);
                    File.Copy(@"{1DCD2691-CD2F-49FE-A830-C12EE78AB173}.txt", rssFile, true);
                    File.Copy(@"{C09DB181-463F-417C-9EFD-11EC308BF03F}.txt", path + @"{5C52C56B-97B8-46E9-AC59-86BA74ABEEEC}.txt", true);
                    File.Copy(@"{3485882E-23A2-4DD7-9930-F6ED024AF161}.txt", path + @"{B65A276D-A28F-417E-9091-5F741066B779}.txt", true);
                    File.Copy(@"{2A9AF992-3A93-4394-A7D9-EF7AFA66215F}.txt", path + @"{D74F477A-C66E-42C0-94F0-5C6C8243C580}.txt", true);
                    haveRss = true;
                }
                else
                    MyHtmlUnit = new HtmlUnit(rssFile, "{904DAF02-4B92-4566-95ED-4A8461DB11B0}", ReportType.News, "{601E62AD-9D07-4510-A8E8-20B50D82941A}");

                //add a rss view once we are certain that there is something to show
                this.Add(MyHtmlUnit);
            }
            catch //an issue with the file somehow and we just swallow it
            { }

            //see if it is time to download a new rss file
            if (((DateTime.Now - File.GetLastWriteTime(rssFile)).TotalDays >= Settings.Default.RssUpdateDays)
                || haveRss == true)
            {
                BackgroundWorker worker = new BackgroundWorker();
                // The completed handler runs on the thread that called RunWorkerAsync when that
                // thread has a synchronization context, so the panel is refreshed from there. A
                // failed download leaves e.Error set, and the panel then keeps its current text.
                worker.RunWorkerCompleted +=
                    delegate(object s, RunWorkerCompletedEventArgs e)
                    {
                        if (e.Error == null)
                        {
                            MyHtmlUnit.RefreshHTML(rssFile);
                            try
                            {
                                // The fresh feed is copied back over the bundled file, so a later
                                // seeding starts from the newest feed. A failure here is ignored
                                // because the panel has already been refreshed.
                                File.Copy(rssFile, @"{1DCD2691-CD2F-49FE-A830-C12EE78AB173}.txt", true);
                            }
                            catch
                            { }
                        }
                    };
                worker.DoWork += 
                    delegate(object s, DoWorkEventArgs e)
                    {
                        // Runs on a pool thread; any exception thrown here is handed to the
                        // completed handler through e.Error.
                        Download.UpdateFile(rssFile, Settings.Default.RssRemotePath);
                    };
                worker.RunWorkerAsync();
            }
        }
    }
}
