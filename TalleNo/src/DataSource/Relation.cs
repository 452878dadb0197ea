namespace TalleNo.DataSource {
    /// <summary>
    /// Represents a relation of two, successive conditions.
    /// </summary>
    public enum Relation {
        /// <summary>
        /// And condition
        /// </summary>
        AND,
        /// <summary>
        /// Or condition
        /// </summary>
        OR
    }
}
