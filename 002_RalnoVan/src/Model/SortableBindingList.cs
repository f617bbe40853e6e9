using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace RalnoVan.Model
{
    /// <summary>
    /// A BindingList that a DataGridView can sort by a clicked column. Sort() re-applies the
    /// column sort, or without one the items' own order, and then resets the bindings once.
    /// </summary>
    public class SortableBindingList<T> : BindingList<T>
    {
        private PropertyDescriptor _sortDescriptor;
        private PropertyInfo _sortProperty;

        public ListSortDirection CurrSortDirection { get; private set; }

        protected override bool SupportsSortingCore { get { return true; } }
        protected override bool IsSortedCore { get { return _sortDescriptor != null; } }
        protected override PropertyDescriptor SortPropertyCore { get { return _sortDescriptor; } }
        protected override ListSortDirection SortDirectionCore { get { return CurrSortDirection; } }

        /// <summary>
        /// Sorts by the item's own property of the column's name, so a column that shows something
        /// else under that name (the RSSI sparkline) still sorts by the property's value.
        /// </summary>
        protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
        {
            _sortDescriptor = prop;
            _sortProperty = typeof(T).GetProperty(prop.Name);
            CurrSortDirection = direction;
            Sort();
        }

        protected override void RemoveSortCore()
        {
            _sortDescriptor = null;
            _sortProperty = null;
        }

        public void Sort()
        {
            // OrderBy is stable, so equal items keep their places from one update to the next.
            List<T> sorted = _sortProperty == null
                ? Items.OrderBy(i => i, Comparer<T>.Default).ToList()
                : CurrSortDirection == ListSortDirection.Ascending
                    ? Items.OrderBy(i => _sortProperty.GetValue(i, null), ValueComparer).ToList()
                    : Items.OrderByDescending(i => _sortProperty.GetValue(i, null), ValueComparer).ToList();
            bool raise = RaiseListChangedEvents;
            RaiseListChangedEvents = false;
            Items.Clear();
            foreach (T item in sorted)
                Items.Add(item);
            RaiseListChangedEvents = raise;
            ResetBindings();
        }

        /// <summary>
        /// Compares values by their own order, or by their text when they have none (MacAddress).
        /// </summary>
        private static readonly IComparer<object> ValueComparer = Comparer<object>.Create((a, b) =>
            a == null || b == null || a is IComparable
                ? Comparer.Default.Compare(a, b)
                : string.Compare(a.ToString(), b.ToString(), StringComparison.CurrentCulture));
    }
}
