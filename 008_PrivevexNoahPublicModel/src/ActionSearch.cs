/*
 * One page of the actions a search found, with the total count over all pages.
 */
using System.Collections.Generic;

namespace Privevex.Noah.Public.Model
{
    public class ActionSearch
    {
        public List<Action> Actions { get; set; }

        public int Page { get; set; }

        public int PageSize { get; set; }

        public int TotalCount { get; set; }
    }
}
