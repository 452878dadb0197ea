namespace TalleNo.DataSource {
    /// <summary>
    /// Selects whether the data source uses the current site context or an explicit server URL.
    /// </summary>
    public enum InitialisationMode {
        /// <summary>
        /// Using current site context
        /// </summary>
        UseCurrentContext,
        /// <summary>
        /// Usinf explicit server url
        /// </summary>
        UseExplicitServerUrl
    }
}
