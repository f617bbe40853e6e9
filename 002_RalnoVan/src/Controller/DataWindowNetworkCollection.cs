#region

using System;
using System.Collections.Generic;
using System.Linq;
using RalnoVan.Model;
using RalnoVan.Model.WiFi;

#endregion

namespace RalnoVan.Controller
{
    /// <summary>
    ///     Fields to describe the wifi data reporting window.
    /// </summary>
    public sealed class DataWindowNetworkCollection : List<NetworkData>, IDisposable
    {
        #region Constructors

        /// <summary>
        ///     Creates a new collection of networks to display.
        /// </summary>
        public DataWindowNetworkCollection()
        {
            Initialize();
        }

        #endregion

        #region Variables

        /// <summary>
        ///     When the device manager started scanning.
        /// </summary>
        private DateTime _myDataStartTime;

        /// <summary>
        ///     The start of the data that we are queried for.
        /// </summary>
        private DateTime _myQueryTailTime;

        /// <summary>
        ///     The head to end the the data window.
        /// </summary>
        private DateTime _myQueryHeadTime;

        #endregion

        #region Accessors

        private DateTime MyDataStartTime
        {
            get { return _myDataStartTime; }
            set { _myDataStartTime = value; }
        }

        private DateTime MyQueryTailTime
        {
            get { return _myQueryTailTime; }
            set { _myQueryTailTime = value; }
        }

        private DateTime MyQueryHeadTime
        {
            get { return _myQueryHeadTime; }
            set { _myQueryHeadTime = value; }
        }

        #endregion

        /// <summary>
        ///     Assumes the collection has been cleared and the timespan has been initialized.
        ///     Upon creating a new collection, the head of the collection has not moved.
        /// </summary>
        public void Initialize()
        {
            Clear();

            MyDataStartTime = DateTime.Now;
            // The start time is the earliest of now, the first incoming network item and the first
            // incoming sweep, so both kinds of data share one origin.
            if (IncomingNetworkDataCollection.Instance.Count > 0)
            {
                MyDataStartTime = IncomingNetworkDataCollection.Instance[0].MyTimestamp;
            }

            if ((IncomingSweepCollection.Instance.IsInitialized != false) &&
                (IncomingSweepCollection.Instance.MySweepData.Count > 0))
            {
                DateTime startTime = IncomingSweepCollection.Instance.MySweepData[0].MyTimestamp;
                if (startTime < MyDataStartTime)
                {
                    MyDataStartTime = startTime;
                }
            }
            if (DeviceManager.Instance.MyActiveDevice != null)
            {
                MyQueryHeadTime = DateTime.Now;
                // Live capture starts with a window of MyTimeSpan ending now; this reads the
                // owning DataWindow via DataPlayer, so it needs that window's span to be set
                // already.
                MyQueryTailTime = MyQueryHeadTime - DataPlayer.Instance.MyDataWindow.MyTimeSpan;
            }
            else
            {
                // With no device, playback starts with an empty range at the data start and grows
                // as UpdateFileDataCollection advances the head.
                MyQueryHeadTime = MyDataStartTime;
                MyQueryTailTime = MyDataStartTime;
            }
            ExecuteQuery();
        }

        public void Dispose()
        {
            Clear();
        }

        /// <summary>
        ///     Executes the network query for the date range MyQueryTailTime -
        ///     MyQueryHeadTime.
        /// </summary>
        private void ExecuteQuery()
        {
            // The incoming collection is locked while enumerating so its writer cannot change it
            // mid query.
            lock (IncomingNetworkDataCollection.Instance)
            {
                try
                {
                    // Get the network data from the collection of incoming data.
                    IEnumerable<NetworkData> cursor =
                        from n in IncomingNetworkDataCollection.Instance
                        where n.MyTimestamp >= MyQueryTailTime
                        where n.MyTimestamp < MyQueryHeadTime
                        orderby n.MyTimestamp
                        select n;

                    // Execute the query inside the lock.
                    AddRange(cursor);
                }
                    // Target collection is in use ( should never happen, but I suppose it might. )
                catch (InvalidOperationException)
                {
                }
            }

            if (Count > 0)
            {
                if (MyDataStartTime == DateTime.MinValue) // Make sure the window start is set at least once.
                {
                    MyDataStartTime = this[0].MyTimestamp;
                    MyQueryTailTime = this[Count - 1].MyTimestamp;
                    MyQueryHeadTime = this[Count - 1].MyTimestamp;
                }
            }
        }

        /// <summary>
        ///     Steps the data collection window ahead to include any new data and
        ///     maintain the actual collection time matching the interval.  Typically
        ///     the collection interval will be near 10s when running real time
        ///     collection.  However if the user scrolls back through time, it may
        ///     be much larger.  This method is called from the main dispatch
        ///     thread, so no other thread is running at the same time.
        /// </summary>
        public void MoveHeadAndQuery(DateTime headTime, TimeSpan span)
        {
            // Define new head and tail based on the the users' selection.  Clear the collection and re-query.
            MyQueryHeadTime = headTime;
            // A MinValue head cannot have a span subtracted without going below DateTime.MinValue,
            // so the range is left empty.
            if (MyQueryHeadTime > DateTime.MinValue)
            {
                MyQueryTailTime = MyQueryHeadTime - span;
            }
            else
            {
                MyQueryTailTime = MyQueryHeadTime;
            }
            // Clear comes before the query because ExecuteQuery only appends.
            Clear();
            // These are specific to the type of collection.
            ExecuteQuery();
        }

        /// <summary>
        ///     Updates the range of time in the collection and re-queries
        ///     the new data.
        /// </summary>
        public void UpdateDeviceDataCollection()
        {
            // Define new start and end times from which to query.
            MyQueryTailTime = MyQueryHeadTime;
            // Only items between the old head and now are appended, so existing items are kept and
            // not re-added.
            MyQueryHeadTime = DateTime.Now;

            // Run the query to get the new data.
            ExecuteQuery();
        }

        /// <summary>
        ///     Sets the window start to DataStartTime, and queries from the start.
        ///     Used when when the AutoMode is selected to set the start of the data.
        /// </summary>
        public void ResetTailAndQuery()
        {
            // Set the tail to the start time.
            MyQueryTailTime = MyDataStartTime;

            // Clear and query the network list again from the target group.
            Clear();
            ExecuteQuery();
        }

        public TimeSpan RewindAndQuery(TimeSpan rewindTimeSpan)
        {
            // Just in case time was just freshly moved away from now.
            Clear();
            // Re-querying the current range first lets Count below reflect data at the present
            // position.
            ExecuteQuery();

            // Rewinding past the data start instead pins the window to the first millisecond of
            // data.
            if (MyQueryHeadTime - rewindTimeSpan >= MyDataStartTime) // Plenty of data rewind time.
            {
                MyQueryHeadTime = MyQueryHeadTime - rewindTimeSpan;
                if (DataPlayer.Instance.MyDataWindow.AutoMode == false)
                {
                    MyQueryTailTime = MyQueryHeadTime;
                    if (Count > 0)
                    {
                        MyQueryTailTime = MyQueryTailTime - DataPlayer.Instance.MyDataWindow.MyTimeSpan;
                        if (MyQueryTailTime < MyDataStartTime)
                        {
                            MyQueryTailTime = MyDataStartTime;
                        }
                    }
                    else
                    {
                        MyQueryTailTime = MyDataStartTime;
                    }
                }
            }
            else
            {
                MyQueryHeadTime = MyDataStartTime + TimeSpan.FromMilliseconds(1);
                MyQueryTailTime = MyDataStartTime;
            }

            // The returned span is never under ten seconds; DataWindow uses it as MyTimeSpan in
            // auto mode.
            TimeSpan goToMinTimeSpan = MyQueryHeadTime - MyQueryTailTime;
            if (goToMinTimeSpan > TimeSpan.FromSeconds(10))
                return goToMinTimeSpan;
            return TimeSpan.FromSeconds(10);
        }

        /// <summary>
        ///     Adjust head and tail based on MyTimeSpan.
        /// </summary>
        public void SetTimeSpanAndQuery(TimeSpan span)
        {
            // Tail should move down the to force a re-query.
            MyQueryTailTime = MyQueryHeadTime - span;
            // The tail is never set earlier than the data start.
            if (MyQueryTailTime < MyDataStartTime)
            {
                MyQueryTailTime = MyDataStartTime;
            }

            // Clear and re-query.
            Clear();
            ExecuteQuery();
        }

        /// <summary>
        ///     Steps the data collection window ahead to include any new data and
        ///     maintain the actual collection time matching the interval.  The
        ///     interval is based on the interval granularity until the file reaches
        ///     the end, and then updates using real time.
        /// </summary>
        public bool UpdateFileDataCollection(TimeSpan timeDelta)
        {
            // Define new start and end times from which to query.
            MyQueryTailTime = MyQueryHeadTime;
            MyQueryHeadTime = MyQueryHeadTime + timeDelta;

            // If playback has caught up with the present, stop the head at now.
            if (MyQueryHeadTime > DateTime.Now)
            {
                MyQueryHeadTime = DateTime.Now;
                ExecuteQuery();
                return false;
            }

            // Run the query to get the new data.
            ExecuteQuery();
            return true;
        }
    }
}
