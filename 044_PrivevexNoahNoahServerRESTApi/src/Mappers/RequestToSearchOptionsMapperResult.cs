using System.Collections.Generic;
using Privevex.Noah.NoahServerRESTApi.Infrastructure;

namespace Privevex.Noah.NoahServerRESTApi.Mappers
{
    /// <summary>
    /// The searches mapped from a request, and whether the request was valid.
    /// </summary>
    public class RequestToSearchOptionsMapperResult
    {
        public bool IsValid { get; set; }

        public List<MicroServiceRuleSearch> RuleSearches { get; } = new List<MicroServiceRuleSearch>();
    }
}
