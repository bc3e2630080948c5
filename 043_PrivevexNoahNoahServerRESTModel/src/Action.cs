using System;

namespace Privevex.Noah.NoahServerRESTModel
{
    /// <summary>
    /// An action of a session, as the actions routes send it.
    /// </summary>
    public class Action
    {
        public int ActionID { get; set; }
        public Guid ActionGuid { get; set; }
        public int SessionID { get; set; }
        public int ModuleID { get; set; }
        public int DataType { get; set; }
        public int DataFmtStd { get; set; }
        public string Description { get; set; }
        public DateTime ActionDate { get; set; }
        public DateTime LastModifiedDate { get; set; }

        /// <summary>
        /// Not 0 when the action is bound to another one.
        /// </summary>
        public int BoundTo { get; set; }
    }
}
