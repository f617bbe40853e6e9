using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Timers;
using ManagedWifi;
using RalnoVan.Model;
using RalnoVan.Model.WiFi;
using RalnoVan.View;
using Timer = System.Timers.Timer;
using Utilities = RalnoVan.Model.Utilities;

namespace RalnoVan.Controller
{
    /// <summary>
    /// Singleton that owns the live access point list; all model changes go through LogNetworkData
    /// on the toolstrip's UI thread when a toolstrip is set.
    /// </summary>
    public sealed class NetworkController
    {
        private bool _logNetworkData = true;

        /// <summary>
        /// Constructor for the NetworkController.  The intent is that there will always be one single, canonical instance
        /// of the NetworkController in a given application, so that the only access point to it should be via the 
        /// Instance property.
        /// </summary>
        private NetworkController()
        {
            MyDataModel = new SortableBindingList<AccessPoint>();
            SeenAPs = new List<AccessPoint>();

            MyIsInitialized = false;

            _staleCheckTimer = new Timer();
            _staleCheckTimer.AutoReset = true;
            _staleCheckTimer.Enabled = true;
            _staleCheckTimer.Elapsed += CheckStaleTimer_Elapsed;
            // Two minutes; an access point must miss two ticks in a row to become stale, since the
            // first tick only clears RecentlyUpdated.
            MyStaleApTimerInterval = 120000;
        }
        
        /// <summary>
        /// Accesses the canonical instance of the NetworkController.  This will be the only place anyone trying to
        /// interact with the model of configured access points should go
        /// </summary>
        public static NetworkController Instance
        {
            get
            {
                // The lock makes creation happen once even when several threads read Instance at
                // the same time.
                lock (typeof(NetworkController))
                {
                    if (_instance == null)
                    {
                        _instanceCount++;
                        // The constructor is private, so this counter can only pass 1 if the
                        // constructor is reached some other way.
                        if (_instanceCount > 1)
                            throw new Exception("Only one instance of NetworkController may exist per application");

                        _instance = new NetworkController();
                    }
                    return _instance;
                }
            }
        }

        /// <summary>
        /// The guy that does all the actual talking to your WiFi radio
        /// Don't create one yourself; instead, ask the NetworkController to Initialize() you one
        /// </summary>
        public WlanClient MyWlanClient { get; internal set; }

        /// <summary>
        /// The underlying data model of APs as we see them
        /// </summary>
        public NetworkDatabaseHandler MyNetworkDatabaseHandler { get; set; }

        /// <summary>
        /// determines at what interval we purge stale access points from the data model
        /// </summary>
        public int MyStaleApTimerInterval
        {
            get { return (int)_staleCheckTimer.Interval; }
            set { _staleCheckTimer.Interval = value; }
        }

        /// <summary>
        /// table that allows you to turn mac addresses into adapter vendor UIDs
        /// </summary>
        public AdapterVendors MyAdapterVendors
        {
            get
            {
                // A failed lookup stays null, so every later read retries it and can show the
                // message box again.
                if (_myVendors == null)
                    try
                    {
                        _myVendors = Utilities.CreateVendorLookup();
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message, "Vendor Lookup Failure",
                                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                return _myVendors;
            }
        }

        /// <summary>
        /// List of AP objects that represent all the access points we know about
        /// </summary>
        public SortableBindingList<AccessPoint> MyDataModel { get; set; }

        /// <summary>
        /// Stores the network interface selector item on the main toolstrip
        /// </summary>
        public NetworkInterfaceSelectorToolstrip MyNetworkInterfaceSelectorToolstrip { get; set; }

        /// <summary>
        /// Returns if the NetworkController has been initialized to work or not.  If this is false, then the app needs to FIX THAT BEFORE ANYTHING ELSE
        /// </summary>
        public bool MyIsInitialized { get; private set; }

        /// <summary>
        /// Set this to true to log data continuously, and to false to stop logging data.
        /// </summary>
        public bool MyLogNetworkData
        {
            get
            {
                // The handler's value wins over the local field whenever a handler exists, and the
                // field is refreshed from it.
                if (MyNetworkDatabaseHandler != null)
                    return _logNetworkData = MyNetworkDatabaseHandler.MyLogNetworkData;
                return _logNetworkData;
            }
            set
            {
                _logNetworkData = value;
                if(MyNetworkDatabaseHandler != null)
                    MyNetworkDatabaseHandler.MyLogNetworkData = _logNetworkData;
            }
        }

        #region Event Handlers and Invokers
        /// <summary>
        /// called periodically to clean out what APs we haven't seen recently
        /// </summary>
        void CheckStaleTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Only marks entries here; removal happens in LogNetworkData, so the bound list is
            // never shrunk from the timer thread.
            lock (MyDataModel)
            {
                for (int i = 0; i < MyDataModel.Count; i++)
                {
                    if (!MyDataModel[i].RecentlyUpdated)
                    {
                        MyDataModel[i].Stale = true;
                    }
                    else
                    {
                        MyDataModel[i].RecentlyUpdated = false;
                    }
                }
            }
        }

        void DataWindow_TimeSpanAlteredEvent(object sender, TimeSpanAlteredEventArgs e)
        {
            // In auto mode the window just follows live data, so there is nothing to reload.
            if (DataPlayer.Instance.MyDataWindow.AutoMode) return;

            var nextFewMinutes = from n in IncomingNetworkDataCollection.Instance
                                 where n.MyTimestamp <= DataPlayer.Instance.MyDataWindow.MyHeadTime
                                 where n.MyTimestamp > DataPlayer.Instance.MyDataWindow.MyTailTime
                                 orderby n.MyTimestamp
                                 select n;
            if (nextFewMinutes.Count() <= 0)
                return;

            // Makes the next LogNetworkData pass clear the model before it loads the chosen time
            // span.
            _flushPending = true;
            new Thread(LogNetworkData).Start(nextFewMinutes);
        }

        void DataWindow_NetworkDataAlteredEvent(object sender, DataWindowDataEventArgs<NetworkData> e)
        {
            // Small batches are applied straight away; batches of 20 or more go to a worker
            // thread, which then marshals back through BeginInvoke.
            if (e.AddedData.Count < 20)
                LogNetworkData(e.AddedData);
            else
                new Thread(LogNetworkData).Start(e.AddedData);
        }
        
        private void LogNetworkData(object obj)
        {
            LogNetworkData(obj as IEnumerable<NetworkData>);
        }

        /// <summary>
        /// takes in a collection of NetworkData objects and updates the model accordingly
        /// </summary>
        public void LogNetworkData(IEnumerable<NetworkData> dataList)
        {
            // Without a window handle BeginInvoke would throw, so the data is dropped until the
            // handle exists.
            if (MyNetworkInterfaceSelectorToolstrip != null && !MyNetworkInterfaceSelectorToolstrip.IsHandleCreated)
                return;

            if (MyNetworkInterfaceSelectorToolstrip != null && MyNetworkInterfaceSelectorToolstrip.InvokeRequired)
            {
                MyNetworkInterfaceSelectorToolstrip.BeginInvoke(
                    new LogNetworkDataDelegate(LogNetworkData),
                    new object[] { dataList });
                return;
            }

            // get rid of access points in the model that are marked as "stale"
            //   so that they are only removed on mere whim when the user hits the "refresh" button
            lock (MyDataModel)
            for (int i = 0; i < MyDataModel.Count;i++)
            {
                if (MyDataModel[i].Stale)
                {
                    // Stepping i back keeps the next element from being skipped after the list
                    // shifts down.
                    MyDataModel.RemoveAt(i);
                    i--;
                }
            }

            List<AccessPoint> newAps = new List<AccessPoint>();
            
            lock (MyDataModel)
            {
                if (_flushPending)
                {
                    MyDataModel.Clear();
                    _flushPending = false;
                }
                foreach (NetworkData data in dataList)
                {
                    AccessPoint ap = new AccessPoint(data);
                    // IndexOf relies on AccessPoint equality, so a new AccessPoint built from the
                    // same network finds the existing entry.
                    int index = MyDataModel.IndexOf(ap);
                    if (index >= 0)
                    {
                        MyDataModel[index].Data = data;
                        continue;
                    }

                    // if that AccessPoint wasn't already in the dataModel, add it to the list of new aps
                    //      that should only happen if it has just been created
                    // Without a vendor lookup the network is still listed, with no vendor.
                    ap.Vendor = MyAdapterVendors?.GetVendor(ap.MacAddress);
                    ap.Alias = Utilities.CreateAlias(ap, MyDataModel);
                    MyDataModel.Add(ap);

                    // SeenAPs keeps networks that were dropped as stale, so a network that comes
                    // back gets no second notification and keeps its old colour.
                    if (!SeenAPs.Contains(ap))
                    {
                        SeenAPs.Add(ap);
                        Growler.Instance.SendNotification(ap.Ssid + " (" + ap.Channel + ", " + ap.Rssi + "dBm) - " + ap.Privacy, Growler.NotificationTypes.Network);

                        // if we've used all the colors at least once, go ahead and clear out the "used once" list
                        if(Utilities.UsedColors.Count >= Utilities.ApColors.Length)
                            Utilities.UsedColors.Clear();

                        // move on to the next color that hasn't been used yet
                        int j = MyDataModel.Count;
                        // Starts at the model count, so with 8 colours and 10 entries the search
                        // begins at colour 2.
                        Color c = Utilities.ApColors[j % Utilities.ApColors.Length];
                        // Tries at most one full round of the palette; if every colour is used it
                        // keeps the last one tried.
                        while (Utilities.UsedColors.Contains(c) && j - MyDataModel.Count < Utilities.ApColors.Length)
                            c = Utilities.ApColors[++j%Utilities.ApColors.Length];
                        ap.MyColor = c;
                        Utilities.UsedColors.Add(c);
                    }
                    else
                    {
                        // reuse the color this access point had when it was seen before
                        ap.MyColor = SeenAPs[SeenAPs.IndexOf(ap)].MyColor;
                    }
                    newAps.Add(ap);
                }
                MyDataModel.Sort();
            }
            
            // Raised after the lock is released, so handlers can read the model without blocking
            // the writer.
            if(newAps.Count > 0)
                InvokeAccessPointAddedEvent(new AccessPointAddedEventArgs(newAps));
            
            InvokeNetworkDataUpdatedEvent();
        }
        
        /// <summary>
        /// Fires when one or more new unique access points have been added to the model
        /// </summary>
        public event EventHandler<AccessPointAddedEventArgs> AccessPointAddedEvent;
        private void InvokeAccessPointAddedEvent(AccessPointAddedEventArgs e)
        {
            if (AccessPointAddedEvent != null)
                AccessPointAddedEvent(this, e);
        }

        /// <summary>
        /// Fires when the model of access points gets data added to one or more objects in it
        /// </summary>
        public event EventHandler NetworkDataUpdatedEvent;
        private void InvokeNetworkDataUpdatedEvent()
        {
            if (NetworkDataUpdatedEvent != null)
            {
                // Sorting and notifying under the same lock keeps other threads from changing the
                // list while handlers read it.
                lock (MyDataModel)
                {
                    MyDataModel.Sort();
                    NetworkDataUpdatedEvent(this, EventArgs.Empty);
                }
            }
        }
        #endregion

        private delegate void FlushDelegate();
        private delegate void LogNetworkDataDelegate(IEnumerable<NetworkData> dataList);

        /// <summary>
        /// clears the master data model
        /// </summary>
        public void Flush()
        {
            // Throws if no toolstrip has been set, unlike LogNetworkData, which checks for null.
            if (MyNetworkInterfaceSelectorToolstrip.InvokeRequired)
            {
                MyNetworkInterfaceSelectorToolstrip.BeginInvoke(
                    new FlushDelegate(Flush), new object[] { });
                return;
            }
            MyDataModel.Clear();
        }

        /// <summary>
        /// Initializes the NetworkController.  Can be run multiple times to set the NetworkController back to base state with all new settings.
        /// </summary>
        public void Initialize()
        {
            try
            {
                MyWlanClient = new WlanClient();
            }
            catch(System.ComponentModel.Win32Exception ex)
            {
                MessageBox.Show("Error occurred while initializing WLAN subsystem\n" + ex.Message +
                                "\n\nIs the WLAN service running?", "WLAN client failed to initialize",
                                MessageBoxButtons.OK, MessageBoxIcon.Error);
                MyIsInitialized = false;
                return;
            }
            catch (DllNotFoundException)
            {
                // don't show this message more than once
                if (!_errorShown)
                {
                    _errorShown = true;
                    MessageBox.Show(
                        "Unable to start WiFi Explorer Pro.\n\nCould not find a usable Wi-Fi adapter.",
                        "WLAN client failed to initialize",
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                MyIsInitialized = false;
                return;
            }
            // A second call starts afresh: the previous handler stops and the handlers below are
            // subscribed once.
            if (MyNetworkDatabaseHandler != null)
            {
                MyNetworkDatabaseHandler.Stop();
                MyNetworkDatabaseHandler.Dispose();
            }
            DataPlayer.Instance.MyDataWindow.TimeSpanAlteredEvent -= DataWindow_TimeSpanAlteredEvent;
            DataPlayer.Instance.MyDataWindow.NetworkDataAlteredEvent -= DataWindow_NetworkDataAlteredEvent;
            MyNetworkDatabaseHandler = new NetworkDatabaseHandler();
            MyNetworkDatabaseHandler.MyLogNetworkData = _logNetworkData;

            DataPlayer.Instance.MyDataWindow.TimeSpanAlteredEvent += DataWindow_TimeSpanAlteredEvent;
            DataPlayer.Instance.MyDataWindow.NetworkDataAlteredEvent += DataWindow_NetworkDataAlteredEvent;

            MyIsInitialized = true;
        }

        public void Dispose()
        {
            if(_staleCheckTimer != null)
                _staleCheckTimer.Dispose();
            // The handler and event subscriptions exist only after a successful Initialize.
            if (MyIsInitialized)
            {
                MyNetworkDatabaseHandler.Stop();
                DataPlayer.Instance.MyDataWindow.TimeSpanAlteredEvent -= DataWindow_TimeSpanAlteredEvent;
                DataPlayer.Instance.MyDataWindow.NetworkDataAlteredEvent -= DataWindow_NetworkDataAlteredEvent;
                MyNetworkDatabaseHandler.Dispose();
            }
        }
        #region Interface Queries
        /// <summary>
        /// Returns the list of network adapters present on the system as an array
        /// </summary>
        public WlanClient.WlanInterface[] FetchInterfaces()
        {
            if (MyWlanClient != null)
                return MyWlanClient.Interfaces;
            return new WlanClient.WlanInterface[0];
        }

        public bool SetSelectedInterface(String text)
        {
            // Matches on the exact interface description text shown in the selector; throws if
            // Initialize left MyWlanClient null.
            WlanClient.WlanInterface well =
                MyWlanClient.Interfaces.FirstOrDefault(t => t.InterfaceDescription.Equals(text));

            if (well != null)
            {
                MyNetworkDatabaseHandler.MyNetworkScanner.MyWlanInterface = well;
                return true;
            }
            return false;
        }
       
        /// <summary>
        /// Begins scanning the for nearby wifi networks
        /// </summary>
        public void StartScan()
        {
            // Empties the model so networks from an earlier scan are not shown next to new
            // results.
            Flush();
            if (MyNetworkDatabaseHandler.MyNetworkScanner.MyWlanInterface != null)
            {
                bool performLive = DataPlayer.Instance.MyDataWindow.PlayNetworkDeviceData();
                MyNetworkDatabaseHandler.Start();                
            }
            // The stale timer runs even when no interface is selected.
            _staleCheckTimer.Start();
        }

        /// <summary>
        /// Stops scanning for wifi networks
        /// </summary>
        public void StopScan()
        {
            MyNetworkDatabaseHandler.Stop();
            _staleCheckTimer.Stop();
        }
        #endregion

        #region static stuff

        private static int _instanceCount;
        private static NetworkController _instance;

        private bool _errorShown;
        #endregion

        private Timer _staleCheckTimer;

        public List<AccessPoint> SeenAPs;

        private AdapterVendors _myVendors;

        private bool _flushPending;
    }
}
