using System.Collections.Generic;

namespace Privevex.Noah.Public.Model
{
    /// <summary>
    /// The data types of the actions wanted.
    /// </summary>
    public class ActionFilter
    {
        public List<int> DataTypeCodes { get; set; }
    }
}
