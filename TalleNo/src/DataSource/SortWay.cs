namespace TalleNo.DataSource {
    /// <summary>
    /// Sort way.
    /// </summary>
    public enum SortWay {
        /// <summary>
        /// Sort in acceding order.
        /// </summary>
        Increase,
        /// <summary>
        /// Sort in decending order.
        /// </summary>
        Decrease
    }
}
