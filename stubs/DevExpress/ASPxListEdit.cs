// Stand-in for DevExpress's ASP.NET editors: the list editors. Items with text, value and a
// selected flag; the combo box (a select whose options post the item index), the radio button
// list and the check box list (a table of radio / check inputs). The item text is written as
// HTML, as the callers encode it themselves; the selection is kept in view state.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Globalization;
using System.Linq;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace DevExpress.Web.ASPxEditors
{
    public class ListEditItem
    {
        public ListEditItem(string text, object value)
        {
            Text = text;
            Value = value;
        }

        public string Text { get; set; }
        public object Value { get; set; }
        public bool Selected { get; set; }
    }

    public class ListEditItemCollection : Collection<ListEditItem>
    {
        public ListEditItem Add(string text) { return Add(text, text); }

        public ListEditItem Add(string text, object value)
        {
            ListEditItem item = new ListEditItem(text, value);
            Add(item);
            return item;
        }

        public void AddRange(IEnumerable<ListEditItem> items) { foreach (ListEditItem item in items.ToList()) Add(item); }
    }

    public abstract class ASPxListEdit : ASPxEdit
    {
        public ListEditItemCollection Items { get; } = new ListEditItemCollection();

        /// <summary>The first selected item's index, or -1; setting it selects that item alone.</summary>
        public int SelectedIndex
        {
            get
            {
                for (int i = 0; i < Items.Count; i++) if (Items[i].Selected) return i;
                return -1;
            }
            set
            {
                for (int i = 0; i < Items.Count; i++) Items[i].Selected = i == value;
            }
        }

        public ListEditItem SelectedItem { get { return SelectedIndex < 0 ? null : Items[SelectedIndex]; } }

        /// <summary>The selected item's value; setting it selects the item holding that value.</summary>
        public override object Value
        {
            get { return SelectedItem == null ? null : SelectedItem.Value; }
            set
            {
                string text = Convert.ToString(value, CultureInfo.InvariantCulture);
                SelectedIndex = value == null ? -1 : Items.ToList().FindIndex(i => Convert.ToString(i.Value, CultureInfo.InvariantCulture) == text);
            }
        }

        protected override object SaveViewState()
        {
            ViewState["Selected"] = string.Join(",", Enumerable.Range(0, Items.Count).Where(i => Items[i].Selected));
            return base.SaveViewState();
        }

        protected override void LoadViewState(object savedState)
        {
            base.LoadViewState(savedState);
            string selected = ViewState["Selected"] as string;
            if (selected != null) Select(selected.Split(','));
        }

        /// <summary>Selects the items whose indexes are given, and only those.</summary>
        protected void Select(string[] indexes) { for (int i = 0; i < Items.Count; i++) Items[i].Selected = indexes.Contains(i.ToString(CultureInfo.InvariantCulture)); }

        protected override void LoadPostedValue(NameValueCollection values) { Select(values.GetValues(UniqueID) ?? new string[0]); }
    }

    public class ASPxComboBox : ASPxListEdit
    {
        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Select; } }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            if (ReadOnly) writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
        }

        /// <summary>An empty first option stands for no selection.</summary>
        protected override void RenderContents(HtmlTextWriter writer)
        {
            int selected = SelectedIndex;
            writer.Write("<option value=\"\"></option>");
            for (int i = 0; i < Items.Count; i++)
                writer.Write("<option value=\"" + i + "\"" + (i == selected ? " selected=\"selected\">" : ">") + Items[i].Text + "</option>");
        }
    }

    /// <summary>The items in a table of RepeatColumns columns, filled as RepeatDirection says (RepeatLayout is kept only).</summary>
    public abstract class ASPxCheckListBase : ASPxListEdit
    {
        public RepeatLayout RepeatLayout { get; set; }
        public int RepeatColumns { get; set; }
        public RepeatDirection RepeatDirection { get; set; }

        protected abstract string InputType { get; }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Table; } }

        protected override void RenderContents(HtmlTextWriter writer)
        {
            int columns = Math.Max(1, RepeatColumns), rows = (Items.Count + columns - 1) / columns;
            for (int r = 0; r < rows; r++)
            {
                writer.RenderBeginTag(HtmlTextWriterTag.Tr);
                for (int c = 0; c < columns; c++)
                {
                    int i = RepeatDirection == RepeatDirection.Vertical ? c * rows + r : r * columns + c;
                    writer.RenderBeginTag(HtmlTextWriterTag.Td);
                    if (i < Items.Count)
                    {
                        string id = ClientID + "_" + i;
                        writer.Write("<input type=\"" + InputType + "\" name=\"" + UniqueID + "\" id=\"" + id + "\" value=\"" + i + "\""
                            + (Items[i].Selected ? " checked=\"checked\"" : "") + (ReadOnly ? " disabled=\"disabled\"" : "") + " />");
                        writer.Write("<label for=\"" + id + "\">" + Items[i].Text + "</label>");
                    }
                    writer.RenderEndTag();
                }
                writer.RenderEndTag();
            }
        }
    }

    public class ASPxRadioButtonList : ASPxCheckListBase
    {
        protected override string InputType { get { return "radio"; } }
    }

    public class ASPxCheckBoxList : ASPxCheckListBase
    {
        protected override string InputType { get { return "checkbox"; } }
    }
}
