/*
 * Asks for one page of the actions updated since UpdatedSince.
 */
using System;

namespace Privevex.Noah.Public.Model
{
    public class UpdatedActionsSearchFilter
    {
        public DateTime UpdatedSince { get; set; }

        public int Page { get; set; }

        public int PageSize { get; set; }
    }
}
