using System;
using System.Collections.ObjectModel;
using System.Windows.Forms;
using RalnoVan;
using RalnoVan.Controller;
using RalnoVan.Model;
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
        private PlaybackUnit _playbackUnit;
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
            _menu.Items.AddRange(new ToolStripItem[] { file, _deviceMenu, help });

            Growler.Instance.MyAppName = Text;
            Growler.Instance.Initialize();

            // The first DataPlayer access happens here, while no device is active.
            DataPlayer player = DataPlayer.Instance;
            WorkingScreenController.MyDefaultPanel = _mainPanel;
            _playbackUnit = new PlaybackUnit { Dock = DockStyle.Bottom };
            _playbackUnit.ConnectEvents();
            _navigator.SelectionChangedEvent += (s, e) => LoadSettings(_navigator.CurrentSettingsIndex);

            Controls.Add(_mainPanel);
            Controls.Add(_navigator);
            Controls.Add(_networkSelector);
            Controls.Add(_playbackUnit);
            Controls.Add(_menu);
            MainMenuStrip = _menu;
            PopulateRecentFiles();
            ConnectDevice();
            // The controller hands scan results to the selector, so it is set before the scan starts.
            NetworkController.Instance.MyNetworkInterfaceSelectorToolstrip = _networkSelector;
            _networkSelector.Initialize();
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
            DataPlayer.Instance.MyDataWindow.Initialize();
            DataPlayer.Instance.PlayToCurrent();
        }

        private void ApplyConfig(string name)
        {
            ISweepSettings config = MainFormUtilities.GetConfigByName(name, _deviceConfigs, new Collection<ISweepSettings>());
            DataPlayer.Instance.Pause();
            DeviceManager.Instance.ChangeSettings(config);
            DataPlayer.Instance.MyDataWindow.Initialize();
            DataPlayer.Instance.PlayToCurrent();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            MainFormUtilities.CheckForUpdate(false, Close);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            _playbackUnit.DisconnectEvents();
            DataPlayer.Instance.Dispose();
            DeviceManager.Instance.Disconnect();
            _networkSelector.Dispose();
            NetworkController.Instance.Dispose();
            Growler.Instance.Dispose();
            IncomingSweepCollection.Instance.FullClear();
            IncomingNetworkDataCollection.Instance.FullClear();
            Properties.Settings.Default.Save();
            RalnoVan.Properties.Settings.Default.Save();
            base.OnFormClosed(e);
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

            FileManager.Instance.LoadedDatabaseFile = path;
            _navigator.RecordingMode();
            _navigator.Bind(args.SettingsDict);
            _navigator.SelectByKey(args.StartSettingID);
            LoadSettings(args.StartSettingID);
        }

        private void LoadSettings(int settingsId)
        {
            WorkingScreenController.ShowWorkingScreen();
            try
            {
                DataPlayer.Instance.Pause();
                IncomingSweepCollection.Instance.Load(settingsId);
                IncomingNetworkDataCollection.Instance.Load();
                DataPlayer.Instance.MyDataWindow.Initialize();
                DataPlayer.Instance.PlayFile();
            }
            finally
            {
                WorkingScreenController.HideWorkingScreen();
            }
        }
    }
}
