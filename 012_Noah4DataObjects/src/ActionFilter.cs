namespace NoahDataObjects
{
    /// <summary>
    /// Selects which actions of a patient a query returns.
    /// </summary>
    public class ActionFilter
    {
        /// <summary>
        /// The data types of the actions wanted; empty or null for all.
        /// </summary>
        public int[] DataTypes { get; set; }
    }
}
