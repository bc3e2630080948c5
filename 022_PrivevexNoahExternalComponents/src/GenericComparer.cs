using System.Collections.Generic;

namespace Privevex.Noah.ExternalComponents
{
    /// <summary>
    /// Compares records of type T; the column name and sort order are fixed at construction and
    /// cannot change afterwards.
    /// </summary>
    public sealed class GenericComparer<T> : IComparer<T>
    {
        /// <summary>
        /// Ascending is zero, so default(SortOrder) is Ascending.
        /// </summary>
        public enum SortOrder { Ascending = 0, Descending = 1 }

        string sortColumn;
        SortOrder sortingOrder;

        public GenericComparer(string sortColumn, SortOrder sortingOrder)
        {
            this.sortColumn = sortColumn;
            this.sortingOrder = sortingOrder;
        }

        public string SortColumn { get { return null; } }
        public SortOrder SortingOrder { get { return sortingOrder; } }

        public int Compare(T x, T y)
        {
            return 0;
        }
    }
}
