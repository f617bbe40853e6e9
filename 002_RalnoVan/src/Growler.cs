/*
 * Sends Growl notifications from a single shared instance, delivering them on a background worker
 * thread so the caller never runs the Notify call itself. The constructor builds three
 * notification types and the two wait handles. Initialize creates the connector, registers the app
 * under MyAppName with those types and starts the worker. SendNotification queues a message and
 * sets SendEvent; the worker drains the queue and calls Notify, and Dispose sets StopEvent so the
 * worker returns. Initialize has to run before anything is delivered, because the worker is only
 * started there and it uses the connector created there.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using Growl.Connector;
using RalnoVan.Properties;

namespace RalnoVan
{
    public sealed class Growler : IDisposable
    {

        #region Fields (11)

        private string _myAppName = "RalnoVan™ WiSPy™";
        private Thread _myNotifierThread;
        private NotificationType[] MyNotificationTypes;
        private bool MyDisposedFlag;
        private ManualResetEvent StopEvent;
        private ManualResetEvent SendEvent;
        private WaitHandle[] _waitThreadHandles;
        private Queue<Notification> _notificationQueue;
        private static int _instanceCount = 0;
        private GrowlConnector MyGrowler;
        private static Growler _instance;

        #endregion Fields

        #region Enums (1)

        /// <summary>
        /// Each value is cast to int and used as an index into MyNotificationTypes, so Network,
        /// Transmitter and Other must keep the same order as entries 0, 1 and 2 built in the
        /// constructor.
        /// </summary>
        public enum NotificationTypes
        {
            Network, Transmitter, Other
        };

        #endregion Enums

        #region Constructors (1)

        private Growler()
        {
            MyDisposedFlag = false;

            MyNotificationTypes = new NotificationType[3];
            MyNotificationTypes[0] = new NotificationType(@"NETWORKEVENTNOTIFY", @"New WiFi network detected");
            MyNotificationTypes[0].Icon = Resources.newNetwork;
            MyNotificationTypes[1] = new NotificationType(@"TRANSMITTEREVENTNOTIFY", @"New WiFi transmitter detected");
            MyNotificationTypes[1].Icon = Resources.newTransmitter;
            MyNotificationTypes[2] = new NotificationType(@"OTHERNOTIFY", @"RalnoVan WiSPy");
            MyNotificationTypes[2].Icon = Resources.ralnovan_logo;

            StopEvent = new ManualResetEvent(false);
            SendEvent = new ManualResetEvent(false);
            // The order matters. WaitAny returns the lowest index among signalled handles, so when
            // both events are set, StopEvent at index 0 wins and the worker exits without draining
            // the queue.
            _waitThreadHandles = new WaitHandle[2] { StopEvent, SendEvent };
            _notificationQueue = new Queue<Notification>();

            _myNotifierThread = new Thread(SendThreadFunc);
            // The worker is a background thread, so a worker that is never stopped does not keep
            // the process alive.
            _myNotifierThread.IsBackground = true;
        }

        #endregion Constructors

        #region Properties (2)

        public static Growler Instance
        {
            get
            {
                lock (typeof(Growler))
                {
                    // Creation happens under the type lock, so concurrent first calls build only
                    // one instance. The counter is raised before the constructor runs, so if the
                    // constructor throws, the next access sees a count of 2 and throws instead of
                    // retrying.
                    while (_instance is null)
                    {
                        if (++_instanceCount > 1)
                            throw new Exception(@"Cannot create second Growl instance");
                        _instance = new Growler();
                    }
                    return _instance;
                }
            }
        }
        public string MyAppName
        {
            get { return _myAppName; }
            // The name is read once at registration in Initialize and again each time
            // SendNotification builds a notification.
            set { _myAppName = value; }
        }

        #endregion Properties

        #region Methods (5)

        // Public Methods (4) 

        public void Dispose()
        {
            Console.WriteLine(@"Shutting down growl");
            if (!MyDisposedFlag)
            {
                _ = StopEvent.Set();
                // Gives the worker one second to leave on its own before it is aborted. A worker
                // that Initialize never started has nothing to wait for.
                bool stopped = _myNotifierThread.ThreadState == ThreadState.Unstarted || _myNotifierThread.Join(1000);
                if (!stopped)
                    _myNotifierThread.Abort();
                StopEvent.Close();
                MyDisposedFlag = true;
                GC.SuppressFinalize(this);
            }
        }

        public void Initialize()
        {
            MyGrowler = new GrowlConnector();
            Growl.Connector.Application appInfo = new Growl.Connector.Application(MyAppName);
            appInfo.Icon = Resources.chanPro;
            MyGrowler.Register(appInfo, MyNotificationTypes);
            _myNotifierThread.Start();
        }

        public void SendNotification(string message)
        {
            SendNotification(message, NotificationTypes.Other);
        }

        public void SendNotification(string message, NotificationTypes type)
        {
            // Notifications queued before Initialize stay in the queue. SendEvent is manual-reset,
            // so it stays set and the worker drains them as soon as it starts.
            Notification notification = new Notification(
                MyAppName,
                MyNotificationTypes[(int)type].Name,
                null,
                MyNotificationTypes[(int)type].DisplayName,
                message
                );
            // Only queues the message. The worker thread does the actual Notify call. The queue
            // is shared with that thread, so it is only touched under its lock.
            lock (_notificationQueue)
                _notificationQueue.Enqueue(notification);
            bool did = SendEvent.Set();
        }

        // Private Methods (1) 

        private void SendThreadFunc()
        {
            while (true)
            {
                int index = WaitHandle.WaitAny(_waitThreadHandles);
                switch (index)
                {
                    case 0: //stop event
                        return;
                    case 1: //send event
                        // SendEvent is manual-reset. It is cleared before the queue is drained, so
                        // a message queued meanwhile sets it again and is not left waiting.
                        _ = SendEvent.Reset();
                        // One wake-up drains every queued message, so several SendNotification
                        // calls between wake-ups cost only one pass.
                        while (_notificationQueue.Count > 0)
                        {
                            Notification notification;
                            lock (_notificationQueue)
                                notification = _notificationQueue.Dequeue();
                            MyGrowler.Notify(notification);
                        }
                        break;
                }
            }
        }

        #endregion Methods

    }
}
