// Stands in for the obfuscator's runtime string table. The hidden strings are not decoded and
// none of them is held here: each id gives a name made from the id itself. Decode looks an element
// up under one id and Encode writes it under another, so the ids that Decode reads with are
// pointed at the id that Encode writes the same field with (HIDev100, HIFit100 and their roots).
using System.Collections.Generic;

namespace Privevex.Noah.ActionConverters
{
    internal static class StringTable
    {
        private static readonly Dictionary<int, int> readAs = new Dictionary<int, int>
        {
            { 17928, 17786 }, { 10148, 10400 }, { 18286, 18386 }, { 18328, 18418 }, { 10198, 10440 },
            { 18142, 18466 }, { 18172, 18486 }, { 18208, 18512 }, { 18244, 18538 }, { 10236, 10468 },
            { 10272, 10494 }, { 10316, 10528 }, { 10346, 10548 },
            { 18796, 18662 }, { 19002, 19116 }, { 19046, 19150 },
        };

        public static string Get(int id)
        {
            int written;
            if (readAs.TryGetValue(id, out written))
                id = written;
            return "s" + id;
        }
    }
}
