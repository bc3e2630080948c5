using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;

namespace Privevex.Noah.ExternalComponents
{
    /// <summary>
    /// Observable collection of record items that can be sorted in place.
    /// </summary>
    public class NoahObservableCollectionEx<T> : ObservableCollection<T>
    {
        public NoahObservableCollectionEx()
        {
        }

        public NoahObservableCollectionEx(IEnumerable<T> items) : base(items)
        {
        }

        /// <summary>
        /// Orders the items by their CompareTo(T): IComparable&lt;T&gt; where the item declares it,
        /// else a public CompareTo method taking a T (the point types that do not declare the
        /// interface).
        /// </summary>
        public void Sort()
        {
            Comparison<T> comparison;
            MethodInfo compareTo = typeof(T).GetMethod("CompareTo", new[] { typeof(T) });
            if (typeof(IComparable<T>).IsAssignableFrom(typeof(T)) || compareTo == null)
                comparison = Comparer<T>.Default.Compare;
            else
                comparison = (a, b) => (int)compareTo.Invoke(a, new object[] { b });

            List<T> sorted = this.ToList();
            sorted.Sort(comparison);
            for (int i = 0; i < sorted.Count; i++)
            {
                int from = IndexOf(sorted[i], i);
                if (from != i)
                    Move(from, i);
            }
        }

        private int IndexOf(T item, int start)
        {
            for (int i = start; i < Count; i++)
                if (ReferenceEquals(this[i], item) || Equals(this[i], item))
                    return i;
            return -1;
        }
    }
}
