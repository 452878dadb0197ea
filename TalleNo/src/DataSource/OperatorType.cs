namespace TalleNo.DataSource {
    /// <summary>
    /// Represents a condition operator.
    /// </summary>
    public enum OperatorType {
        /// <summary>
        /// Equal
        /// </summary>
        Equal,
        /// <summary>
        /// Not equal
        /// </summary>
        NotEqual,
        /// <summary>
        /// Less than
        /// </summary>
        LessThan,
        /// <summary>
        /// More than
        /// </summary>
        MoreThan,
        /// <summary>
        /// Less than equal
        /// </summary>
        LessThanEqual,
        /// <summary>
        /// More than equal
        /// </summary>
        MoreThanEqual,
        /// <summary>
        /// Starts with
        /// </summary>
        StartWith,
        /// <summary>
        /// Contains
        /// </summary>
        Contains
    }
}
