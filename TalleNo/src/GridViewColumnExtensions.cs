using DevExpress.Web.ASPxGridView;

namespace TalleNo
{
    /// <summary>
    /// Helpers for the lookup grid's columns.
    /// </summary>
    public static class GridViewColumnExtensions
    {
        /// <summary>
        /// Shows or hides the column in the grid.
        /// </summary>
        public static void SetColVisible(this GridViewColumn column, bool visible)
        {
            column.Visible = visible;
        }
    }
}
