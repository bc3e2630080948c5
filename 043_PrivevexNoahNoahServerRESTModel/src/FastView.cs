using System;

namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// The fast view of an action.
    /// </summary>
    public class FastView
    {
        public DateTime CreateDate { get; set; }
        public byte[] Data { get; set; }
        /// <summary>
        /// 0 unknown, 1 pdf, 2 rtf, 3 jpg.
        /// </summary>
        public int Format { get; set; }
        public DateTime LastModifiedDate { get; set; }
        public int Version { get; set; }
    }
}
