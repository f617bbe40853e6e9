using System;

namespace RalnoVan.Controller
{
    public sealed class DataWindowTimeSpanEventArgs : DataWindowEventArgs
    {
        #region Getters/Setters
        /// <summary>
        /// Gets or sets the head time.
        /// </summary>
        /// <value>The head time.</value>
        public DateTime MyHeadTime
        {
            get;
            internal set;
        }

        /// <summary>
        /// Gets or sets the tail time.
        /// </summary>
        /// <value>The tail time.</value>
        public DateTime MyTailTime
        {
            get;
            internal set;
        }

        /// <summary>
        /// Gets or sets the time span.
        /// </summary>
        /// <value>The time span.</value>
        public TimeSpan MyTimeSpan
        {
            get;
            internal set;
        }
        #endregion

        /// <summary>
        /// Carries the window position as passed in; the span is stored separately and is not
        /// recomputed from head minus tail.
        /// </summary>
        public DataWindowTimeSpanEventArgs(DateTime head, DateTime tail, TimeSpan span)
        {
            MyHeadTime = head;
            MyTailTime = tail;
            MyTimeSpan = span;
        }
    }
}
