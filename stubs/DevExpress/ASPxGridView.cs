// Stand-in for DevExpress's ASP.NET grid: binds to the data source control named by DataSourceID
// (selecting through its view), makes a column for each data field it does not have yet, and
// renders the rows as a table: a radio input per row for the focused row, a check box per row in a
// select-check-box command column, the status bar template below. The focused and selected row
// keys are posted back and kept in view state; a postback to the grid raises CustomCallback with
// the event argument as Parameters. A row's visible index is its place in the selected data.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web.ASPxGridView
{
    /// <summary>
    /// Supplies the grid's setting, column, selection and callback types and the grid itself, which
    /// fills Rows from the data source control on first use and holds the focused and selected rows
    /// as key texts in view state. Reading FocusedRowIndex, GetRowValues or the selection, or
    /// rendering, binds the rows first, so each of these throws Select's HttpException when
    /// DataSourceID names no control that can be found. The output is a plain table with form
    /// inputs and no script, unlike DevExpress's grid, which also creates a client-side
    /// ASPxClientGridView object for the page.
    /// </summary>
    public enum GridViewStatusBarMode { Hidden, Visible }

    public enum GridViewVerticalScrollBarStyle { Standard }

    /// <summary>ShowFilterRow and VerticalScrollBarStyle are kept only (no filter row is rendered).</summary>
    public class GridViewSettings
    {
        public bool ShowFilterRow { get; set; }
        public GridViewStatusBarMode ShowStatusBar { get; set; }
        public GridViewVerticalScrollBarStyle VerticalScrollBarStyle { get; set; }
        public ScrollBarMode VerticalScrollBarMode { get; set; }
    }

    /// <summary>Kept only: all rows are rendered on one page.</summary>
    public class GridViewPagerSettings
    {
        public int PageSize { get; set; }
    }

    /// <summary>AllowFocusedRow gives each row an input that focuses it.</summary>
    public class GridViewBehaviorSettings
    {
        public bool AllowFocusedRow { get; set; }
    }

    public class GridViewTemplates
    {
        [PersistenceMode(PersistenceMode.InnerProperty)]
        public ITemplate StatusBar { get; set; }
    }

    public abstract class GridViewColumn
    {
        internal GridViewColumnCollection Collection;

        public string Caption { get; set; }
        public Unit Width { get; set; }
        public bool Visible { get; set; } = true;

        /// <summary>The column's place in its collection; setting it moves the column.</summary>
        public int Index
        {
            get { return Collection == null ? -1 : Collection.IndexOf(this); }
            set
            {
                GridViewColumnCollection columns = Collection;
                columns.Remove(this);
                columns.Insert(Math.Min(Math.Max(value, 0), columns.Count), this);
            }
        }
    }

    public class GridViewDataColumn : GridViewColumn
    {
        public string FieldName { get; set; }
    }

    public class GridViewCommandColumn : GridViewColumn
    {
        public bool ShowSelectCheckbox { get; set; }
    }

    public class GridViewColumnCollection : Collection<GridViewColumn>
    {
        /// <summary>The data column of that field name; no such column throws.</summary>
        public GridViewColumn this[string fieldName]
        {
            get
            {
                GridViewColumn column = this.OfType<GridViewDataColumn>().FirstOrDefault(c => c.FieldName == fieldName);
                if (column == null) throw new ArgumentException("No column for field " + fieldName, "fieldName");
                return column;
            }
        }

        protected override void InsertItem(int index, GridViewColumn item)
        {
            base.InsertItem(index, item);
            item.Collection = this;
        }
    }

    public class GridViewSelection
    {
        private readonly ASPxGridView grid;

        internal GridViewSelection(ASPxGridView grid) { this.grid = grid; }

        public void SetSelectionByKey(object keyValue, bool selected)
        {
            List<string> keys = grid.SelectedKeys;
            string key = ASPxGridView.KeyText(keyValue);
            keys.Remove(key);
            if (selected) keys.Add(key);
            grid.SelectedKeys = keys;
        }

        public void UnselectAll() { grid.SelectedKeys = new List<string>(); }
    }

    public class ASPxGridViewCustomCallbackEventArgs : EventArgs
    {
        public ASPxGridViewCustomCallbackEventArgs(string parameters) { Parameters = parameters; }

        public string Parameters { get; private set; }
    }

    public delegate void ASPxGridViewCustomCallbackEventHandler(object sender, ASPxGridViewCustomCallbackEventArgs e);

    [ParseChildren(true), PersistChildren(false)]
    public class ASPxGridView : WebControl, INamingContainer, IPostBackDataHandler, IPostBackEventHandler
    {
        private List<object> rows;
        private PlaceHolder statusBar;

        public ASPxGridView() { Selection = new GridViewSelection(this); }

        public event ASPxGridViewCustomCallbackEventHandler CustomCallback;
        public event EventHandler DataBound;

        public string DataSourceID { get; set; }
        public string KeyFieldName { get; set; }
        public string PreviewFieldName { get; set; }
        public GridViewColumnCollection Columns { get; } = new GridViewColumnCollection();
        public GridViewSettings Settings { get; } = new GridViewSettings();
        public GridViewPagerSettings SettingsPager { get; } = new GridViewPagerSettings();
        public GridViewBehaviorSettings SettingsBehavior { get; } = new GridViewBehaviorSettings();
        public GridViewSelection Selection { get; private set; }

        [PersistenceMode(PersistenceMode.InnerProperty)]
        public GridViewTemplates Templates { get; } = new GridViewTemplates();

        /// <summary>The focused row's visible index, or -1.</summary>
        public int FocusedRowIndex
        {
            get { return FindVisibleIndexByKeyValue(ViewState["Focused"]); }
            set { ViewState["Focused"] = value >= 0 && value < Rows.Count ? KeyOf(Rows[value]) : null; }
        }

        internal List<string> SelectedKeys
        {
            get { return new List<string>((string[])ViewState["Selected"] ?? new string[0]); }
            set { ViewState["Selected"] = value.ToArray(); }
        }

        /// <summary>The rows, selected from the data source when first needed.</summary>
        internal List<object> Rows
        {
            get
            {
                if (rows == null) DataBind();
                return rows;
            }
        }

        /// <summary>One field's value, or an array of the fields' values; null past the last row.</summary>
        public object GetRowValues(int visibleIndex, params string[] fieldNames)
        {
            if (visibleIndex < 0 || visibleIndex >= Rows.Count) return null;
            return Values(Rows[visibleIndex], fieldNames);
        }

        /// <summary>Per selected row, in row order, as GetRowValues gives it.</summary>
        public List<object> GetSelectedFieldValues(params string[] fieldNames)
        {
            List<string> keys = SelectedKeys;
            return Rows.Where(r => keys.Contains(KeyOf(r))).Select(r => Values(r, fieldNames)).ToList();
        }

        public int FindVisibleIndexByKeyValue(object keyValue)
        {
            if (keyValue == null) return -1;
            string key = KeyText(keyValue);
            return Rows.FindIndex(r => KeyOf(r) == key);
        }

        public Control FindStatusBarTemplateControl(string id)
        {
            EnsureChildControls();
            return statusBar == null ? null : FindControl(id);
        }

        /// <summary>Selects the rows again and adds a column for each field without one.</summary>
        public override void DataBind()
        {
            rows = new List<object>();
            OnDataBinding(EventArgs.Empty);
            IEnumerable data = Select();
            if (data != null) rows.AddRange(data.Cast<object>());
            ITypedList typed = data as ITypedList;
            PropertyDescriptorCollection fields = typed != null ? typed.GetItemProperties(null) : rows.Count > 0 ? TypeDescriptor.GetProperties(rows[0]) : null;
            if (fields != null)
            {
                foreach (PropertyDescriptor field in fields)
                {
                    if (!Columns.OfType<GridViewDataColumn>().Any(c => c.FieldName == field.Name))
                        Columns.Add(new GridViewDataColumn { FieldName = field.Name, Caption = field.DisplayName });
                }
            }
            if (DataBound != null) DataBound(this, EventArgs.Empty);
        }

        /// <summary>The data source control is looked up by ID in each naming container outwards.</summary>
        private IEnumerable Select()
        {
            if (string.IsNullOrEmpty(DataSourceID)) return null;
            IDataSource source = null;
            for (Control container = NamingContainer; container != null && source == null; container = container.NamingContainer)
                source = container.FindControl(DataSourceID) as IDataSource;
            if (source == null) throw new HttpException("The data source '" + DataSourceID + "' of '" + ID + "' was not found.");
            IEnumerable result = null;
            source.GetView("").Select(new DataSourceSelectArguments(), data => result = data);
            return result;
        }

        internal static string KeyText(object key) { return Convert.ToString(key, CultureInfo.InvariantCulture); }

        private string KeyOf(object row) { return KeyText(FieldValue(row, KeyFieldName)); }

        private static object Values(object row, string[] fieldNames)
        {
            if (fieldNames.Length == 1) return FieldValue(row, fieldNames[0]);
            return fieldNames.Select(f => FieldValue(row, f)).ToArray();
        }

        internal static object FieldValue(object row, string fieldName)
        {
            PropertyDescriptor field = TypeDescriptor.GetProperties(row).Find(fieldName ?? "", true);
            return field == null ? null : field.GetValue(row);
        }

        protected override void CreateChildControls()
        {
            if (Templates.StatusBar == null) return;
            statusBar = new PlaceHolder();
            Templates.StatusBar.InstantiateIn(statusBar);
            Controls.Add(statusBar);
        }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Div; } }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (Settings.VerticalScrollBarMode == ScrollBarMode.Visible) writer.AddStyleAttribute("overflow-y", "scroll");
        }

        /// <summary>The rows (bound first, so their columns are made); the hidden input tells LoadPostData which row inputs the form had.</summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            List<object> rowList = Rows;
            List<GridViewColumn> columns = Columns.Where(c => c.Visible).ToList();
            bool focus = SettingsBehavior.AllowFocusedRow, select = columns.OfType<GridViewCommandColumn>().Any(c => c.ShowSelectCheckbox);
            string focused = ViewState["Focused"] as string;
            List<string> selected = SelectedKeys;
            writer.Write("<input type=\"hidden\" name=\"" + UniqueID + "\" value=\"" + (focus ? "F" : "") + (select ? "S" : "") + "\" /><table><tr>");
            if (focus) writer.Write("<th></th>");
            foreach (GridViewColumn column in columns)
                writer.Write((column.Width.IsEmpty ? "<th>" : "<th style=\"width:" + column.Width.ToString(CultureInfo.InvariantCulture) + "\">") + HttpUtility.HtmlEncode(column.Caption) + "</th>");
            writer.Write("</tr>");
            foreach (object row in rowList)
            {
                string key = KeyOf(row);
                writer.Write("<tr>");
                if (focus) writer.Write(Input("radio", "$F", key, key == focused));
                foreach (GridViewColumn column in columns)
                {
                    GridViewCommandColumn command = column as GridViewCommandColumn;
                    GridViewDataColumn data = column as GridViewDataColumn;
                    if (command != null && command.ShowSelectCheckbox) writer.Write(Input("checkbox", "$S", key, selected.Contains(key)));
                    else writer.Write("<td>" + (data == null ? "" : HttpUtility.HtmlEncode(Convert.ToString(FieldValue(row, data.FieldName), CultureInfo.CurrentCulture))) + "</td>");
                }
                writer.Write("</tr>");
            }
            if (statusBar != null && Settings.ShowStatusBar == GridViewStatusBarMode.Visible)
            {
                writer.Write("<tr><td colspan=\"" + (columns.Count + (focus ? 1 : 0)) + "\">");
                statusBar.RenderControl(writer);
                writer.Write("</td></tr>");
            }
            writer.Write("</table>");
        }

        private string Input(string type, string name, string key, bool check)
        {
            return "<td><input type=\"" + type + "\" name=\"" + UniqueID + name + "\" value=\"" + HttpUtility.HtmlAttributeEncode(key) + "\"" + (check ? " checked=\"checked\"" : "") + " /></td>";
        }

        /// <summary>
        /// Always returns false, so RaisePostDataChangedEvent never runs and a posted change of
        /// focus or selection raises no server event, unlike DevExpress's grid, which can raise
        /// FocusedRowChanged and SelectionChanged on the server. The hidden input's F and S flags
        /// keep a missing radio or check box from clearing the state of a grid that rendered none.
        /// </summary>
        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string inputs = postCollection[UniqueID];
            if (inputs == null) return false;
            if (inputs.Contains("F")) ViewState["Focused"] = postCollection[UniqueID + "$F"];
            if (inputs.Contains("S")) ViewState["Selected"] = postCollection.GetValues(UniqueID + "$S") ?? new string[0];
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { }

        /// <summary>
        /// CustomCallback is raised here by a full page postback aimed at the grid, unlike
        /// DevExpress, where a client-side PerformCallback raises it in a callback that does not
        /// post the page.
        /// </summary>
        void IPostBackEventHandler.RaisePostBackEvent(string eventArgument)
        {
            if (CustomCallback != null) CustomCallback(this, new ASPxGridViewCustomCallbackEventArgs(eventArgument ?? ""));
        }
    }
}
