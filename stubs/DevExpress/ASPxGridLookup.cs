// Stand-in for DevExpress's ASP.NET grid lookup: a read-only text input showing the chosen rows
// (TextFormatString over the visible data columns; several rows joined by MultiTextSeparator) and a
// drop-down button, over its grid in a drop-down below them, and its client object (ASPxClient.js).
// The grid binds to the lookup's DataSourceID.
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxGridLookup
{
    using DevExpress.Web.ASPxClasses;
    using DevExpress.Web.ASPxGridView;

    public enum GridLookupSelectionMode { Single, Multiple }

    [ParseChildren(true), PersistChildren(false)]
    public class ASPxGridLookup : WebControl, INamingContainer
    {
        private readonly ASPxGridView grid = new ASPxGridView { ID = "GV" };

        public ClientSideEvents ClientSideEvents { get; } = new ClientSideEvents();
        public GridLookupSelectionMode SelectionMode { get; set; }
        public string TextFormatString { get; set; }
        public string MultiTextSeparator { get; set; }
        /// <summary>The client object's name; the client ID when not set.</summary>
        public string ClientInstanceName { get; set; }

        public ASPxGridView GridView
        {
            get
            {
                EnsureChildControls();
                return grid;
            }
        }

        public GridViewColumnCollection Columns { get { return GridView.Columns; } }

        public string KeyFieldName
        {
            get { return grid.KeyFieldName; }
            set { grid.KeyFieldName = value; }
        }

        public string DataSourceID
        {
            get { return grid.DataSourceID; }
            set { grid.DataSourceID = value; }
        }

        /// <summary>The grid's templates (its status bar).</summary>
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewTemplates Templates { get { return grid.Templates; } }

        /// <summary>The focused row, or in Multiple mode the selected rows, as text.</summary>
        public string Text
        {
            get
            {
                // Binding the grid first makes its columns.
                if (grid.Rows.Count == 0) return "";
                string[] fields = grid.Columns.OfType<GridViewDataColumn>().Where(c => c.Visible).Select(c => c.FieldName).ToArray();
                if (SelectionMode == GridLookupSelectionMode.Multiple)
                    return string.Join(MultiTextSeparator ?? ", ", grid.GetSelectedFieldValues(fields).Select(v => RowText(v, fields.Length)));
                int focused = grid.FocusedRowIndex;
                return focused < 0 ? "" : RowText(grid.GetRowValues(focused, fields), fields.Length);
            }
        }

        private string RowText(object values, int count)
        {
            if (count == 0) return "";
            object[] args = count == 1 ? new[] { values } : (object[])values;
            return string.Format(string.IsNullOrEmpty(TextFormatString) ? "{0}" : TextFormatString, args);
        }

        protected override void CreateChildControls() { Controls.Add(grid); }

        public override void DataBind()
        {
            EnsureChildControls();
            base.DataBind();
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            ClientSideEvents.Register(this);
        }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Table; } }

        /// <summary>The editor (this table, nested in an outer one: the cascade's script finds the master's by that), the drop-down (hidden) with the grid under it, then the client object.</summary>
        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<table><tr><td>");
            base.Render(writer);
            writer.Write("</td></tr><tr><td><div id=\"" + ClientID + "_DDD\" style=\"display:none\">");
            grid.RenderControl(writer);
            writer.Write("</div></td></tr></table>");
            string settings = "{keyFieldName: " + HttpUtility.JavaScriptStringEncode(KeyFieldName, true) + ", textFormatString: " + HttpUtility.JavaScriptStringEncode(string.IsNullOrEmpty(TextFormatString) ? "{0}" : TextFormatString, true)
                + ", separator: " + HttpUtility.JavaScriptStringEncode(MultiTextSeparator ?? ", ", true) + ", multiple: " + (SelectionMode == GridLookupSelectionMode.Multiple ? "true" : "false") + "}";
            ClientSideEvents.RenderObject(writer, "GridLookup", string.IsNullOrEmpty(ClientInstanceName) ? ClientID : ClientInstanceName, ClientID, settings);
        }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            writer.Write("<tr><td>");
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
            writer.AddAttribute(HtmlTextWriterAttribute.Id, ClientID + "_I");
            writer.AddAttribute(HtmlTextWriterAttribute.ReadOnly, "readonly");
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
            writer.Write("</td><td><input type=\"button\" id=\"" + ClientID + "_B-1\" value=\"&#9660;\" /></td></tr>");
        }
    }
}
