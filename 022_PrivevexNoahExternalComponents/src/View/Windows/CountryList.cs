/*
 * List of Plancode items whose Add drops the first three Description characters when the trimmed
 * CountryCode has two characters.
 */
using System;
using System.Collections.Generic;

namespace Privevex.Noah.ExternalComponents.View.Windows
{
    public class CountryList<T> : List<T>
    {
        /// <summary>
        /// Hides List&lt;T&gt;.Add, so adds made through a List&lt;T&gt; or IList reference skip
        /// this trimming.
        /// </summary>
        public new void Add(T item)
        {
            // A non-Plancode item casts to null and throws here; e.g. CountryCode " XY" trims to
            // length 2, so Description "ABCDEF" becomes "DEF", while a Description under three
            // characters throws.
            if ((item as Plancode).CountryCode.Trim().Length == 2)
            {
                (item as Plancode).Description = (item as Plancode).Description.Substring(3);
            }
            base.Add(item);
        }
    }
}
