/*
 * Serializable record number and position; the constructor leaves both fields at zero.
 */
using System;

namespace CommonUtil
{
    [Serializable()]
    public class NoahProductDataLogNextRec
    {
        internal int RecNo;
        internal long  Position;

        public NoahProductDataLogNextRec(int recNo, Int64 position)
        {
        }
    }
}
