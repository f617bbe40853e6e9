using System;
using System.Collections.Generic;
using System.Linq;

using RalnoVan.Model;

namespace RalnoVan.Controller
{
    /// <summary>
    /// Represents a visible subset of a a model's entire list of data.
    /// </summary>
    public sealed class DataWindowSweepCollection : List<SweepData>, IDisposable
    {
        private DateTime m_DataStartTime;
        private DateTime m_QueryTailTime;
        private DateTime m_QueryHeadTime;

        public DataWindowSweepCollection()
        {
            Initialize();
        }

        #region Getters/Setters
        /// <summary>
        /// Gets or sets the data start time.
        /// </summary>
        /// <value>The data start time.</value>
        private DateTime MyDataStartTime
        {
            get { return m_DataStartTime; }
            set { m_DataStartTime = value; }
        }

        /// <summary>
        /// Gets or sets the query tail time.
        /// </summary>
        /// <value>The query tail time.</value>
        private DateTime MyQueryTailTime
        {
            get { return m_QueryTailTime; }
            set { m_QueryTailTime = value; }
        }

        /// <summary>
        /// Gets or sets the query head time.
        /// </summary>
        /// <value>The query head time.</value>
        private DateTime MyQueryHeadTime
        {
            get { return m_QueryHeadTime; }
            set { m_QueryHeadTime = value; }
        }
        #endregion

        public void Dispose()
        {
            this.Clear();
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        public void Initialize()
        {
            this.Clear();

            MyDataStartTime = DateTime.Now;
            if (true == IncomingSweepCollection.Instance.IsInitialized)
            {
                if (IncomingSweepCollection.Instance.MySweepData.Count > 0)
                {
                    MyDataStartTime = IncomingSweepCollection.Instance.MySweepData[0].MyTimestamp;
                }
            }

            if (null != DeviceManager.Instance.MyActiveDevice)
            {
                MyQueryHeadTime = DateTime.Now;
                MyQueryTailTime = MyQueryHeadTime - DataPlayer.Instance.MyDataWindow.MyTimeSpan;
            }
            else
            {
                MyQueryHeadTime = MyDataStartTime;
                MyQueryTailTime = MyDataStartTime;
            }

            ExecuteQuery();
        }

        /// <summary>
        /// Back the window away from the head_time by the given timespan instance.
        /// </summary>
        /// <param name="rewindTimeSpan"></param>
        /// <returns>The new timespan.</returns>
        // This unwinds on any movement backward, except when in auto mode,
        // in which case the window is opened back to the data start time.
        public TimeSpan RewindAndQuery(TimeSpan rewindTimeSpan)
        {
            // Moving the head back is allowed only while it stays at or after the data start time;
            // otherwise the window collapses to the start of the data.
            if (MyQueryHeadTime - rewindTimeSpan >= MyDataStartTime)
            {
                MyQueryHeadTime = MyQueryHeadTime - rewindTimeSpan;
                // Outside auto mode the window keeps its configured length behind the new head,
                // clamped so the tail never precedes the data start time.
                if (DataPlayer.Instance.MyDataWindow.AutoMode == false)
                {
                    // Shrink the window
                    MyQueryTailTime = MyQueryHeadTime;
                    // With an empty window the tail stays on the head, so the next query spans
                    // zero time.
                    if (Count > 0)
                    {
                        MyQueryTailTime -= DataPlayer.Instance.MyDataWindow.MyTimeSpan;
                        if (MyQueryTailTime < MyDataStartTime)
                        {
                            MyQueryTailTime = MyDataStartTime;
                        }
                    }
                }
                else
                {
                    // Void the window to look for data
                    MyQueryTailTime = MyDataStartTime;
                }
            }
            else
            {
                // move to the head
                MyQueryHeadTime = MyDataStartTime + TimeSpan.FromMilliseconds(1.0);
                MyQueryTailTime = MyDataStartTime;
            }

            this.Clear();
            ExecuteQuery();
            
            // The returned span is never below ten seconds, e.g. a window of 4 s reports 10 s and
            // a window of 25 s reports 25 s.
            TimeSpan diff = MyQueryHeadTime - MyQueryTailTime;
            if (diff > TimeSpan.FromSeconds(10.0))
            {
                return diff;
            }
            return TimeSpan.FromSeconds(10.0);
        }

        /// <summary>
        /// Moves the head and query.
        /// </summary>
        /// <param name="headTime">The head time.</param>
        /// <param name="span">The span.</param>
        public void MoveHeadAndQuery(DateTime headTime, TimeSpan span)
        {
            MyQueryHeadTime = headTime;

            // A head of DateTime.MinValue cannot have a span subtracted without underflow, so the
            // tail is set equal to the head instead.
            if (MyQueryHeadTime > DateTime.MinValue)
            {
                MyQueryTailTime = MyQueryHeadTime - span;
            }
            else
            {
                MyQueryTailTime = MyQueryHeadTime;
            }

            this.Clear();
            ExecuteQuery();
        }

        /// <summary>
        /// Resets the tail_time to data_start_time and reexecutes the query.
        /// </summary>
        public void ResetTailToStartTimeAndQuery()
        {
            MyQueryTailTime = MyDataStartTime;
            this.Clear();
            ExecuteQuery();
        }

        /// <summary>
        /// Sets the duration of the data window and requeries
        /// </summary>
        /// <param name="span">The span. </param>
        public void SetTimeSpanAndQuery(TimeSpan span)
        {
            // The head stays fixed; only the tail moves, and it is clamped to the data start time.
            MyQueryTailTime = MyQueryHeadTime - span;
            if (MyQueryTailTime < MyDataStartTime)
            {
                MyQueryTailTime = MyDataStartTime;
            }
            this.Clear();
            ExecuteQuery();
        }

        /// <summary>
        /// Updates the device data collection.
        /// </summary>
        public void UpdateDeviceDataCollection()
        {
            // The window is not cleared: only sweeps between the previous head and now are
            // appended, so live data accumulates.
            MyQueryTailTime = MyQueryHeadTime;
            MyQueryHeadTime = DateTime.Now;

            this.ExecuteQuery();
        }

        /// <summary>
        /// Updates the file data collection.
        /// </summary>
        /// <param name="timeDelta">The time delta.</param>
        /// <returns>False if the head had to be clamped to the current time; otherwise true.</returns>
        public bool UpdateFileDataCollection(TimeSpan timeDelta)
        {
            // As with live data, the list is not cleared and each call appends the slice between
            // the old head and the advanced head.
            MyQueryTailTime = MyQueryHeadTime;
            MyQueryHeadTime += timeDelta;

            // The head is never allowed past the current time; a false result tells the caller the
            // playback reached the present.
            if (MyQueryHeadTime <= DateTime.Now)
            {
                ExecuteQuery();
                return true;
            }

            MyQueryHeadTime = DateTime.Now;
            ExecuteQuery();
            return false;
        }

        /// <summary>
        /// Adds a range of elements to the collection.
        /// </summary>
        /// <param name="collection">Collection of elements to add.</param>
        public void AddRange(IEnumerable<SweepData> collection)
        {
            // Any exception while copying is swallowed, leaving the window with whatever was added
            // before the failure.
            try
            {
                base.AddRange(collection);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Executes the query.
        /// </summary>
        private void ExecuteQuery()
        {
            lock (this)
            {
                if (false == IncomingSweepCollection.Instance.IsInitialized)
                {
                    return;
                }

                // The range is half-open, tail inclusive and head exclusive, so consecutive
                // incremental queries never add the same sweep twice.
                IEnumerable<SweepData> currentSweeps = IncomingSweepCollection.Instance.MySweepData.Where(n => n.MyTimestamp >= MyQueryTailTime).Where(n => n.MyTimestamp < MyQueryHeadTime).OrderBy(n => n.MyTimestamp);

                AddRange(currentSweeps);

                if (Count > 0)
                {
                    // A MinValue start time means no start was known, so the first query adopts
                    // the earliest loaded sweep and parks both ends on the newest one.
                    if (MyDataStartTime == DateTime.MinValue)
                    {
                        MyDataStartTime = this[0].MyTimestamp;
                        MyQueryTailTime = this[Count - 1].MyTimestamp;
                        MyQueryHeadTime = this[Count - 1].MyTimestamp;
                    }
                }

                if (Count == IncomingSweepCollection.Instance.MySweepData.Count)
                {
                    System.Console.WriteLine("DATAWINDOWSWEEPCOLLECTION: Data Window doesn't contain the same elements as incoming data.");
                }
            }
        }
    }
}
