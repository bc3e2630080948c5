/*
 * Holds one static TextRange, the last search highlight, which the viewer clears before
 * highlighting again.
 */
using System.Windows.Documents;

namespace PRIVEVEX.Noah.NoahLogUtil
{
    static class GlobalClass
    {
        private static TextRange t_globalVar;

        public static TextRange GlobalRange
        {
            get { return t_globalVar; }
            set { t_globalVar = value; }
        }
    }
}
