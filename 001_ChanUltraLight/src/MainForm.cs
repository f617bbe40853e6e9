using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using RalnoVan;
using RalnoVan.Controller;
using RalnoVan.Model;
using RalnoVan.Report;
using RalnoVan.View;

namespace ChanUltraLight
{
    /// <summary>
    /// The main window: menus, the session navigator, the views and the playback bar.
    /// </summary>
    public sealed class MainForm : Form
    {
        private readonly MenuStrip _menu = new MenuStrip();
        private readonly ToolStripMenuItem _recentFilesMenu = new ToolStripMenuItem("Recent files");
        private readonly Panel _mainPanel = new Panel { Dock = DockStyle.Fill };
        private readonly SessionNavigatorUnit _navigator = new SessionNavigatorUnit { Dock = DockStyle.Top };
        private readonly ToolStripMenuItem _deviceMenu = new ToolStripMenuItem("Device");
        private readonly NetworkInterfaceSelectorToolstrip _networkSelector = new NetworkInterfaceSelectorToolstrip { Dock = DockStyle.Top };
        private readonly TabControl _tabs = new TabControl { Dock = DockStyle.Fill };
        private readonly ToolStrip _viewTools = new ToolStrip { Dock = DockStyle.Top };
        private PlaybackUnit _playbackUnit;
        private PlaybackWaterfallUnit _playbackWaterfall;
        private ViewCollection _views;
        private string _selectedTab;
        private bool _rebuildingTabs;
        private Collection<ISweepSettings> _deviceConfigs = new Collection<ISweepSettings>();

        public MainForm()
        {
            Text = ResourceService.GetString("SpectraApplicationName");
            ApplicationProperties.ApplicationName = Text;
            Width = 1100;
            Height = 760;

            var file = new ToolStripMenuItem("File");
            file.DropDownItems.Add("Open recording...", null, (s, e) => OpenRecordingDialog());
            file.DropDownItems.Add(_recentFilesMenu);
            file.DropDownItems.Add("Exit", null, (s, e) => Close());
            file.DropDownOpening += (s, e) => PopulateRecentFiles();
            var help = new ToolStripMenuItem("Help");
            help.DropDownItems.Add("Check for updates", null, (s, e) => MainFormUtilities.CheckForUpdate(true, Close));
            help.DropDownItems.Add("Register...", null, (s, e) => new Registration(ApplicationProperties.ApplicationName).ShowDialog(this));
            var report = new ToolStripMenuItem("Report");
            report.DropDownItems.Add("Report builder...", null, (s, e) => new ReportBuilderView(_views).Show(this));
            _menu.Items.AddRange(new ToolStripItem[] { file, _deviceMenu, report, help });

            Growler.Instance.MyAppName = Text;
            Growler.Instance.Initialize();

            // The first DataPlayer access happens here, while no device is active.
            DataPlayer player = DataPlayer.Instance;
            WorkingScreenController.MyDefaultPanel = _mainPanel;
            _playbackUnit = new PlaybackUnit { Dock = DockStyle.Bottom };
            _playbackUnit.ConnectEvents();
            _navigator.SelectionChangedEvent += (s, e) => LoadSettings(_navigator.CurrentSettingsIndex);

            // The tab the user chose is chosen again when the tabs are rebuilt.
            _tabs.SelectedIndexChanged += (s, e) => { if (!_rebuildingTabs && _tabs.SelectedTab != null) _selectedTab = _tabs.SelectedTab.Text; };
            _mainPanel.Controls.Add(_tabs);
            _mainPanel.Controls.Add(_viewTools);
            Controls.Add(_mainPanel);
            Controls.Add(_navigator);
            Controls.Add(_networkSelector);
            Controls.Add(_playbackUnit);
            Controls.Add(_menu);
            MainMenuStrip = _menu;
            PopulateRecentFiles();
            // The controller hands scan results to the selector, so it is set before the scan starts.
            NetworkController.Instance.MyNetworkInterfaceSelectorToolstrip = _networkSelector;
            _networkSelector.Initialize();

            _views = new ViewCollection();
            _views.ViewCollectionChangedEvent += (s, e) => BuildTabs();
            _networkSelector.NetworkScanStartEvent += _views.NetworkInterfaceSelectorToolstrip_NetworkScanStartEvent;
            _networkSelector.NetworkScanStopEvent += _views.NetworkInterfaceSelectorToolstrip_NetworkScanStopEvent;
            if (NetworkController.Instance.MyIsInitialized)
                _views.ConstructNetworkControllerDependentUnits();
            DataPlayer.Instance.MyDataWindow.TimeSpanAlteredEvent += DataWindow_TimeSpanAlteredEvent;
            if (_views.MyHtmlUnit != null)
                _views.MyHtmlUnit.RecordingLinkClicked += (s, e) => OpenRecording(e.Path);
            BuildTabs();
            ConnectDevice();
        }

        /// <summary>
        /// One tab per view of the collection, the fixed panels (AddToCollection false) among them;
        /// the outline's buttons go on the view tool strip.
        /// </summary>
        private void BuildTabs()
        {
            if (InvokeRequired)
            {
                BeginInvoke(new MethodInvoker(BuildTabs));
                return;
            }
            _rebuildingTabs = true;
            // Mono's tab control fails when the page that holds the focus is removed, as after a
            // chart's Zoom, so the tab control takes the focus first.
            _tabs.Focus();
            _tabs.TabPages.Clear();
            foreach (ChanalyzerBaseView view in _views)
            {
                var page = new TabPage(view.DisplayedName);
                view.Dock = DockStyle.Fill;
                page.Controls.Add(view);
                _tabs.TabPages.Add(page);
                if (page.Text == _selectedTab)
                    _tabs.SelectedTab = page;
            }
            _rebuildingTabs = false;
            _viewTools.Items.Clear();
            if (_views.MyOutlineUnit != null)
                _viewTools.Items.AddRange(_views.MyOutlineUnit.MyMenuItems);
        }

        private void DataWindow_TimeSpanAlteredEvent(object sender, TimeSpanAlteredEventArgs e)
        {
            if (_views.MyChannelGridUnit != null)
                _views.MyChannelGridUnit.RebuildModel(e);
        }

        /// <summary>
        /// Builds the spectrum controller for the sweeps now in the incoming collection, with the
        /// player paused meanwhile.
        /// </summary>
        private void StartSpectrumViews()
        {
            DataPlayer.Instance.Pause();
            ReleaseSpectrumViews();
            var controller = new WiSpyController();
            _views.MyWispyController = controller;
            _views.MyOverviewUnit.XAxisLabelChangedEvent += (s, e) => SwitchXAxisStyle((string)s);
            _views.MyOverviewUnit.DeviceFinderChangedEvent += (s, e) => ShowView(_views.MyDeviceFinderUnit);
            if (_playbackWaterfall == null)
            {
                _playbackWaterfall = new PlaybackWaterfallUnit(controller) { Dock = DockStyle.Bottom, Height = 140 };
                _mainPanel.Controls.Add(_playbackWaterfall);
            }
            else
                _playbackWaterfall.MyWiSpyController = controller;
        }

        /// <summary>
        /// The previous controller and the playback waterfall's hold on it are let go, so no sweeps
        /// loaded after this reach them.
        /// </summary>
        private void ReleaseSpectrumViews()
        {
            if (_playbackWaterfall != null)
                _playbackWaterfall.MyWiSpyController = null;
            _views.MyWispyController = null;
        }

        private void SwitchXAxisStyle(string menuText)
        {
            XAxisStylesEnum style = menuText == "Wi-Fi Channels" ? XAxisStylesEnum.Network :
                                    menuText == "ZigBee Channels" ? XAxisStylesEnum.Zigbee : XAxisStylesEnum.Frequency;
            foreach (ChanalyzerBaseView view in _views)
                view.SwitchXAxisStyle(style);
        }

        private void ShowView(ChanalyzerBaseView view)
        {
            foreach (TabPage page in _tabs.TabPages)
                if (page.Controls.Contains(view))
                    _tabs.SelectedTab = page;
        }

        /// <summary>
        /// With an analyser the views run live and the Device menu offers the presets it can apply.
        /// </summary>
        private void ConnectDevice()
        {
            _deviceMenu.Enabled = DeviceManager.Instance.Connect(new FilterChanLite());
            if (!_deviceMenu.Enabled)
                return;
            _deviceConfigs = MainFormUtilities.FilterDeviceConfigs(DeviceManager.Instance.MyActiveDevice);
            foreach (ISweepSettings config in _deviceConfigs)
                _deviceMenu.DropDownItems.Add(config.MyName, null, (s, e) => ApplyConfig(((ToolStripItem)s).Text));
            _navigator.DeviceMode();
            DeviceManager.Instance.SettingsChangedEvent += DeviceManager_SettingsChangedEvent;
            DeviceManager_SettingsChangedEvent(this, EventArgs.Empty);
        }

        private void ApplyConfig(string name)
        {
            DeviceManager.Instance.ChangeSettings(MainFormUtilities.GetConfigByName(name, _deviceConfigs, new Collection<ISweepSettings>()));
        }

        /// <summary>
        /// Every settings change of the analyser, from the Device menu or a chart's Zoom, rebuilds
        /// the data window and the views for the new settings set.
        /// </summary>
        private void DeviceManager_SettingsChangedEvent(object sender, EventArgs e)
        {
            DataPlayer.Instance.Pause();
            DataPlayer.Instance.MyDataWindow.Initialize();
            StartSpectrumViews();
            DataPlayer.Instance.PlayToCurrent();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            MainFormUtilities.CheckForUpdate(false, Close);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // The player stops first, so no handler it runs reaches a view disposed below.
            DataPlayer.Instance.Dispose();
            Unjoin();
            _views.Dispose();
            _networkSelector.Dispose();
            NetworkController.Instance.Dispose();
            Growler.Instance.Dispose();
            IncomingSweepCollection.Instance.FullClear();
            IncomingNetworkDataCollection.Instance.FullClear();
            Properties.Settings.Default.Save();
            RalnoVan.Properties.Settings.Default.Save();
            base.OnFormClosed(e);
        }

        /// <summary>
        /// Undoes the window's joins to the player and the analyser: its handlers, the live
        /// analyser and the spectrum controller.
        /// </summary>
        internal void Unjoin()
        {
            DataPlayer.Instance.MyDataWindow.TimeSpanAlteredEvent -= DataWindow_TimeSpanAlteredEvent;
            DeviceManager.Instance.SettingsChangedEvent -= DeviceManager_SettingsChangedEvent;
            DeviceManager.Instance.Disconnect();
            _playbackUnit.DisconnectEvents();
            ReleaseSpectrumViews();
        }

        private void PopulateRecentFiles()
        {
            MainFormUtilities.PopulateRecentFiles(_recentFilesMenu);
            foreach (ToolStripItem item in _recentFilesMenu.DropDownItems)
                item.Click += (s, e) => OpenRecording((string)((ToolStripItem)s).Tag);
        }

        private void OpenRecordingDialog()
        {
            using (var dialog = new OpenFileDialog { Filter = "Recordings (*.sqlite)|*.sqlite|All files (*.*)|*.*" })
            {
                if (dialog.ShowDialog(this) == DialogResult.OK)
                    OpenRecording(dialog.FileName);
            }
        }

        /// <summary>
        /// Checks the file; a file that passes is remembered and played from its first settings set.
        /// </summary>
        public void OpenRecording(string path)
        {
            DatabaseTestArgs args = FileManager.Instance.TestDatabaseFile(path);
            if (args.Error != null)
            {
                MessageBox.Show(this, args.Error, Text);
                return;
            }
            var recent = Properties.Settings.Default.RecentFiles ?? new System.Collections.Specialized.StringCollection();
            recent.Remove(path);
            recent.Insert(0, path);
            Properties.Settings.Default.RecentFiles = recent;
            PopulateRecentFiles();

            // A recording is played in file mode, so a live analyser is closed first.
            DeviceManager.Instance.Disconnect();
            _deviceMenu.Enabled = false;
            FileManager.Instance.LoadedDatabaseFile = path;
            _navigator.RecordingMode();
            // The first settings set is loaded below, so binding and selecting it raise no load.
            _navigator.CurrentSettingsIndex = args.StartSettingID;
            _navigator.Bind(args.SettingsDict);
            _navigator.SelectByKey(args.StartSettingID);
            // The recording's networks do not depend on the settings set, so they are read once.
            IncomingNetworkDataCollection.Instance.Load();
            LoadSettings(args.StartSettingID);
        }

        private void LoadSettings(int settingsId)
        {
            WorkingScreenController.ShowWorkingScreen();
            try
            {
                DataPlayer.Instance.Pause();
                ReleaseSpectrumViews();
                IncomingSweepCollection.Instance.Load(settingsId);
                DataPlayer.Instance.MyDataWindow.Initialize();
                StartSpectrumViews();
                DataPlayer.Instance.PlayFile();
            }
            finally
            {
                WorkingScreenController.HideWorkingScreen();
            }
        }
    }
}
