/*
 * Provides a tool strip user control for picking a wireless interface from a drop-down and for
 * starting or stopping a network scan through the NetworkController singleton. Initialize must run
 * after construction. It initializes the controller and keeps the interface list current, either
 * with a five-second timer when Utilities.IsXp returns true or through the wlan client's arrival
 * and removal events. It then fills the list once and may start scanning. Each refresh re-applies
 * the selection, which brings the drop-down's enabled state and the scan button's text, image and
 * enabled state in line with the scanner. Scan starts and stops are announced through
 * NetworkScanStartEvent and NetworkScanStopEvent.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Windows.Forms;
using ManagedWifi;
using RalnoVan.Controller;
using RalnoVan.Model;

#endregion Using Directives

namespace RalnoVan.View
{
    public sealed partial class NetworkInterfaceSelectorToolstrip
    {
        #region events

        #region NetworkScanStopEvent Event

        /// <summary>
        /// Raised after the scanner is asked to stop, both from the scan button and from Stop.
        /// </summary>
        public event EventHandler<EventArgs> NetworkScanStopEvent;

        /// <summary>
        /// Does nothing when no handler is attached; handlers run synchronously on the calling
        /// thread.
        /// </summary>
        private void InvokeNetworkScanStopEvent()
        {
            if(null == NetworkScanStopEvent) return;
            NetworkScanStopEvent(this, EventArgs.Empty);
        }

        #endregion NetworkScanStopEvent Event

        #region NetworkScanStartEvent Event

        /// <summary>
        /// Raised after StartScan has asked the controller to begin scanning.
        /// </summary>
        public event EventHandler<EventArgs> NetworkScanStartEvent;

        private void InvokeNetworkScanStartEvent()
        {
            if (null == NetworkScanStartEvent) return;
            NetworkScanStartEvent(this, EventArgs.Empty);
        }

        #endregion NetworkScanStartEvent Event

        #endregion events

        #region delegates

        /// <summary>
        /// Parameterless delegate used to marshal UpdateInterfaceList onto the UI thread through
        /// Invoke.
        /// </summary>
        public delegate void UpdateInterfaceListHandler();

        #endregion delegates

        #region member variables

        /// <summary>
        /// Bitmap copies of the resource images, built once per instance, which
        /// UpdateScanButtonState swaps onto the scan button.
        /// </summary>
        private readonly Bitmap _myStartImage =
            new Bitmap(Properties.Resources.wifiPlay);

        private readonly Bitmap _myStopImage =
            new Bitmap(Properties.Resources.wifiStop);

        #endregion member variables

        #region Properties

        private Bitmap MyStartImage
        {
            get { return _myStartImage; }
        }

        private Bitmap MyStopImage
        {
            get { return _myStopImage; }
        }

        /// <summary>
        /// Set only by Initialize when Utilities.IsXp is true and null otherwise, which is why
        /// Dispose checks it.
        /// </summary>
        private System.Timers.Timer MyTimer { get; set; }

        #endregion Properties

        #region constructors

        public NetworkInterfaceSelectorToolstrip()
        {
            InitializeComponent();
        }

        #endregion constructors

        #region eventhandlers

        #region NetworkInterface DropDown Event Handlers

        /// <summary>
        /// Only menu items are handled. The clicked item's text becomes the drop-down text, and
        /// UpdateInterfaceListSelection then matches that text against the items to select the
        /// interface in the controller.
        /// </summary>
        private void NetworkInterface_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            var tsmi = e.ClickedItem as ToolStripMenuItem;
            if (null != tsmi)
            {
                NetworkInterfaceDropDown.Text = tsmi.Text;
                UpdateInterfaceListSelection();
            }
        }

        #endregion NetworkInterface DropDown Event Handlers

        #region ScanButton Event Handlers

        /// <summary>
        /// Toggles scanning based on the scanner's current IsScanning, and does nothing if the
        /// scanner is null. Any exception is shown in an error message box instead of leaving the
        /// click handler.
        /// </summary>
        private void ScanButton_Click(object sender, EventArgs e)
        {
            try
            {
                if (null != NetworkController.Instance.MyNetworkDatabaseHandler.MyNetworkScanner)
                {
                    if (NetworkController.Instance.MyNetworkDatabaseHandler.MyNetworkScanner.IsScanning)
                    {
                        StopScan();
                    }
                    else
                    {
                        StartScan();
                    }
                }
            }
            catch (Exception ex)
            {
                var result = MessageBox.Show(this, ex.Message, "Error !", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        #endregion ScanButton Event Handlers

        #region WlanInterface Event Handlers
        /// <summary>
        /// Interface arrival and removal both trigger a full rebuild of the list.
        /// </summary>
        private void WlanClient_InterfaceArrivedEvent(object sender, InterfaceNotificationEventsArgs e)
        {
            UpdateInterfaceList();
        }

        private void WlanClient_InterfaceRemovedEvent(object sender, InterfaceNotificationEventsArgs e)
        {
            UpdateInterfaceList();
        }

        #endregion WlanInterface Event Handlers

        #region Timer Event Handlers

        /// <summary>
        /// System.Timers.Timer raises Elapsed on a thread-pool thread, so UpdateInterfaceList has
        /// to marshal itself to the UI thread.
        /// </summary>
        private void MyTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            UpdateInterfaceList();
        }

        #endregion Timer Event Handlers

        #endregion eventhandlers

        #region public member functions

        /// <summary>
        /// Rebuilds the drop-down from the controller's interfaces, using each interface's
        /// description as the item text.
        /// </summary>
        public void UpdateInterfaceList()
        {
            // Reached from timer and wlan event threads; it re-enters itself synchronously on the
            // UI thread and returns.
            if (InvokeRequired)
            {
                var handler = new UpdateInterfaceListHandler(UpdateInterfaceList);
                Invoke(handler);
                return;
            }

            var interfaces = NetworkController.Instance.FetchInterfaces();
            if(0 != interfaces.Length)
            {
                // Skipped while the drop-down is pressed, so the items the user is looking at are
                // not cleared; a later refresh picks up the changes.
                if (!NetworkInterfaceDropDown.Pressed)
                {
                    NetworkInterfaceDropDown.DropDownItems.Clear();
                    foreach (var wlanIface in interfaces)
                    {
                        // Items carry text only, and selection later compares these texts with
                        // NetworkInterfaceDropDown.Text.
                        var tsmi = NetworkInterfaceDropDown.DropDownItems.Add(wlanIface.InterfaceDescription);
                    }
                    NetworkInterfaceDropDown.ShowDropDownArrow = (NetworkInterfaceDropDown.DropDownItems.Count > 0);
                    // Re-applies the text already shown as the selection; if no item matches it
                    // any more, the first item is chosen.
                    UpdateInterfaceListSelection();
                }
            }
            else
            {
                // With no interfaces the list is emptied, the text shows a localized placeholder
                // and the scan button is disabled.
                NetworkInterfaceDropDown.DropDownItems.Clear();
                NetworkInterfaceDropDown.Text = ResourceService.GetString("DROP_DOWN_EMPTY");
                ScanButton.Enabled = false;
            }
        }

        /// <summary>
        /// If the controller does not report itself initialized, no refresh source is wired and the
        /// list keeps its designer state.
        /// </summary>
        public void Initialize()
        {
            NetworkController.Instance.Initialize();

            if(NetworkController.Instance.MyIsInitialized)
            {
                // The timer polls every 5000 ms here in place of subscribing to the wlan client's
                // events.
                if(Utilities.IsXp())
                {
                    MyTimer = new System.Timers.Timer {Interval = 5000, Enabled = true};
                    MyTimer.Elapsed += MyTimer_Elapsed;
                }
                else if(null != NetworkController.Instance.MyWlanClient)
                {
                    NetworkController.Instance.MyWlanClient.InterfaceArrivedEvent += WlanClient_InterfaceArrivedEvent;
                    NetworkController.Instance.MyWlanClient.InterfaceRemovedEvent += WlanClient_InterfaceRemovedEvent;
                }

                UpdateInterfaceList();

                // Starts scanning automatically only when at least one interface was found and the
                // AutoStartWiFi setting is on.
                if((0 != NetworkInterfaceDropDown.DropDownItems.Count) && Properties.Settings.Default.AutoStartWiFi)
                {
                    StartScan();
                }
            }
        }

        /// <summary>
        /// Public parameterless method, separate from Dispose(bool). It stops scanning, then
        /// disables the timer and unsubscribes every handler that Initialize attached.
        /// </summary>
        public void Dispose()
        {
            Stop();

            if(null != MyTimer)
            {
                MyTimer.Enabled = false;
                MyTimer.Elapsed -= MyTimer_Elapsed;
            }

            if (null != NetworkController.Instance.MyWlanClient)
            {
                NetworkController.Instance.MyWlanClient.InterfaceArrivedEvent -= WlanClient_InterfaceArrivedEvent;
                NetworkController.Instance.MyWlanClient.InterfaceRemovedEvent -= WlanClient_InterfaceRemovedEvent;
            }
        }

        /// <summary>
        /// Unlike StopScan, this also flushes the controller and leaves both the button and the
        /// drop-down disabled.
        /// </summary>
        public void Stop()
        {
            NetworkController.Instance.StopScan();
            NetworkController.Instance.Flush();

            UpdateScanButtonState(false);
            // UpdateScanButtonState may enable the button, so disabling it afterwards takes
            // precedence.
            ScanButton.Enabled = false;
            NetworkInterfaceDropDown.Enabled = false;
            InvokeNetworkScanStopEvent();
        }
        #endregion public member functions

        #region private member functions

        /// <summary>
        /// The drop-down is disabled while scanning, so the interface cannot be switched during a
        /// scan.
        /// </summary>
        private void StartScan()
        {
            if (null != NetworkController.Instance.MyNetworkDatabaseHandler.MyNetworkScanner)
            {
                NetworkController.Instance.StartScan();
                UpdateScanButtonState(true);
                NetworkInterfaceDropDown.Enabled = false;
                InvokeNetworkScanStartEvent();
            }
        }

        /// <summary>
        /// Counterpart of StartScan; it re-enables the drop-down so another interface can be
        /// chosen.
        /// </summary>
        private void StopScan()
        {
            if (null != NetworkController.Instance.MyNetworkDatabaseHandler.MyNetworkScanner)
            {
                NetworkController.Instance.StopScan();
                UpdateScanButtonState(false);
                NetworkInterfaceDropDown.Enabled = true;
                InvokeNetworkScanStopEvent();
            }
        }

        /// <summary>
        /// Checks the item whose text equals the drop-down text if the controller accepts it
        /// through SetSelectedInterface, and unchecks every other item. Example: items "A" and "B"
        /// with text "B" accepted leaves B checked and A unchecked.
        /// </summary>
        private void UpdateInterfaceListSelection()
        {
            var isFound = false;
            foreach (ToolStripMenuItem tsmi in NetworkInterfaceDropDown.DropDownItems)
            {
                if (tsmi.Text.Equals(NetworkInterfaceDropDown.Text))
                {
                    if (NetworkController.Instance.SetSelectedInterface(NetworkInterfaceDropDown.Text))
                    {
                        tsmi.Checked = true;
                        isFound = true;
                    }
                }
                else
                {
                    tsmi.Checked = false;
                }
            }

            // When no item matched or the controller refused it, the scanner is stopped and its
            // interface cleared. The first item is then selected as a fallback, or the text
            // becomes "<< none >>" when the list is empty.
            if (!isFound)
            {
                NetworkController.Instance.MyNetworkDatabaseHandler.MyNetworkScanner.Stop();
                NetworkController.Instance.MyNetworkDatabaseHandler.MyNetworkScanner.MyWlanInterface=null;
                if (0 != NetworkInterfaceDropDown.DropDownItems.Count)
                {
                    var name = NetworkInterfaceDropDown.DropDownItems[0].Text;
                    NetworkController.Instance.SetSelectedInterface(name);
                    ((ToolStripMenuItem)NetworkInterfaceDropDown.DropDownItems[0]).Checked = true;
                    NetworkInterfaceDropDown.Text = name;
                }
                else
                {
                    NetworkInterfaceDropDown.Text = "<< none >>";
                }
            }

            // Finally the drop-down and the button both reflect whether the scanner is running.
            NetworkInterfaceDropDown.Enabled = ! NetworkController.Instance.MyNetworkDatabaseHandler.MyNetworkScanner.IsScanning;
            UpdateScanButtonState(NetworkController.Instance.MyNetworkDatabaseHandler.MyNetworkScanner.IsScanning);
        }


        /// <summary>
        /// Skipped entirely off the UI thread. The button is enabled only while the scanner has an
        /// interface assigned.
        /// </summary>
        private void UpdateScanButtonState(bool isStarted)
        {
            if (InvokeRequired) return;

            if (isStarted)
            {
                ScanButton.Text = "SCAN_STOP_BUTTON";
                ScanButton.Image = MyStopImage;
            }
            else
            {
                ScanButton.Text = "SCAN_START_BUTTON";
                ScanButton.Image = MyStartImage;
            }
            ScanButton.Enabled = !(null == NetworkController.Instance.MyNetworkDatabaseHandler.MyNetworkScanner.MyWlanInterface);
        }

        #endregion private member functions
    }
}
