namespace TalleNo
{
    /// <summary>
    /// For all fields that have ToolTip Property
    /// </summary>
    public interface IChoiceField
    {
        /// <summary>
        /// Gets or sets the tool tip.
        /// </summary>
        /// <value>
        /// The tool tip.
        /// </value>
        string ToolTip { get; set; }
    }
}
