/*
 * Orders instances of T by one property named at construction, looking it up by reflection on
 * every comparison and negating the result for descending order.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Privevex.Noah.ExternalComponents
{
    public sealed class GenericComparer<T> : IComparer<T>
    {
        public enum SortOrder { Ascending = 0, Descending = 1 }

        string sortColumn;
        SortOrder sortingOrder;

        public GenericComparer(string sortColumn, SortOrder sortingOrder)
        {
            this.sortColumn = sortColumn;
            this.sortingOrder = sortingOrder;
        }

        public string SortColumn { get { return sortColumn; } }
        public SortOrder SortingOrder { get { return sortingOrder; } }

        public int Compare(T x, T y)
        {
            // The values of the sort column are compared; null sorts first.
            PropertyInfo property = typeof(T).GetProperty(sortColumn);
            // A value that does not implement IComparable becomes null here, so it sorts like a
            // missing value.
            IComparable xValue = property.GetValue(x, null) as IComparable;
            object yValue = property.GetValue(y, null);
            int result;
            if (xValue == null)
                result = yValue == null ? 0 : -1;
            else
                result = yValue == null ? 1 : xValue.CompareTo(yValue);
            // Descending negates the result, so a null x against a non-null y returns 1 and sorts
            // last.
            return sortingOrder == SortOrder.Descending ? -result : result;
        }
    }
}
