#region

using System.Collections.Generic;

#endregion

namespace RalnoVan.Controller
{
    /// <summary>
    ///     Event args for the data altered events.
    /// </summary>
    public sealed class DataWindowDataEventArgs<T> : DataWindowEventArgs
    {
        #region Constructors

        /// <summary>
        ///     Constructs a new DataAltered with one element.
        /// </summary>
        public DataWindowDataEventArgs(T addedData)
            : this(new List<T>(), null)
        {
            // AddedData is the new list built by the delegating constructor, so it is never null
            // here; RemovedData stays null.
            AddedData.Add(addedData);
        }

        /// <summary>
        ///     Constructs a new DataAltered for when data is added to a data window.
        /// </summary>
        public DataWindowDataEventArgs(List<T> addedData)
            : this(addedData, null)
        {
        }

        /// <summary>
        ///     Constructs a new DataAltered for when data is added to and removed from a data window.
        /// </summary>
        public DataWindowDataEventArgs(List<T> addedData, List<T> removedData)
        {
            // The lists are stored as passed, not copied, and either may be null when the window
            // reports only additions or only removals.
            AddedData = addedData;
            RemovedData = removedData;
        }

        #endregion

        #region Added and Removed Data

        private List<T> _addedData;

        /// <summary>
        ///     The data that is added to the collection.
        /// </summary>
        public List<T> AddedData
        {
            get { return _addedData; }
            set { _addedData = value; }
        }

        private List<T> _removedData;

        /// <summary>
        ///     The items that are removed from the collection. Null if none.
        /// </summary>
        public List<T> RemovedData
        {
            get { return _removedData; }
            set { _removedData = value; }
        }

        #endregion
    }
}
