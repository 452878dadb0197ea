// Stand-in for SharePoint Server's list views and the list members that forms and data sources
// read: a list's views (each a CAML query; a list starts with none), queries made from a view, a
// list's base type, new form URL (<web>/Lists/<title>/NewForm.aspx), item deletion, and the items
// of a query as a DataTable (an ID column and a column per field of its ViewFields, or of the list).
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;

namespace Microsoft.SharePoint
{
    public enum SPBaseType { GenericList, DocumentLibrary }
    public enum SPViewScope { Default, Recursive, RecursiveAll, FilesOnly }

    public partial class SPView
    {
        /// <summary>Stand-in: a view, as a list's Views are given it.</summary>
        public SPView(string title, string query)
        {
            ID = Guid.NewGuid();
            Title = title;
            Query = query;
        }

        public Guid ID { get; private set; }
        public string Title { get; set; }
        /// <summary>The view's CAML (Where, OrderBy).</summary>
        public string Query { get; set; }
        public SPViewScope Scope { get; set; }
    }

    public partial class SPViewCollection : List<SPView>
    {
        public SPView this[Guid id] { get { return Found(Find(v => v.ID == id), id.ToString()); } }

        public SPView this[string title] { get { return Found(Find(v => v.Title == title), title); } }

        static SPView Found(SPView view, string what)
        {
            if (view == null)
                throw new ArgumentException("View does not exist: " + what);
            return view;
        }
    }

    public partial class SPList
    {
        readonly SPViewCollection views = new SPViewCollection();

        public SPViewCollection Views { get { return views; } }
        public SPBaseType BaseType { get { return BaseTemplate == SPListTemplateType.DocumentLibrary ? SPBaseType.DocumentLibrary : SPBaseType.GenericList; } }
        public bool EnableVersioning { get; set; }

        /// <summary>The server-relative URL of the list's new item form.</summary>
        public string DefaultNewFormUrl { get { return ParentWeb.ServerRelativeUrl.TrimEnd('/') + "/Lists/" + Title + "/NewForm.aspx"; } }
    }

    public partial class SPListItem
    {
        /// <summary>A saved item is published: the stand-in's lists keep no drafts.</summary>
        public bool HasPublishedVersion { get { return ID != 0; } }

        /// <summary>Removes the item from its list.</summary>
        public void Delete() { ParentList.Items.Remove(this); }
    }

    public partial class SPListItemCollection
    {
        /// <summary>
        /// The items as rows: an ID column, and a column named by each field's internal name (the
        /// query's ViewFields, else all the list's): a number or a date typed so, a lookup its text,
        /// others their stored text.
        /// </summary>
        public DataTable GetDataTable()
        {
            List<SPField> fields = ViewFields ?? list.Fields;
            DataTable table = new DataTable(list.Title);
            table.Columns.Add("ID", typeof(int));
            foreach (SPField field in fields)
                if (!table.Columns.Contains(field.InternalName))
                    table.Columns.Add(field.InternalName, field.FieldValueType == typeof(double) || field.FieldValueType == typeof(DateTime) ? field.FieldValueType : typeof(string));
            foreach (SPListItem item in this)
            {
                DataRow row = table.NewRow();
                row["ID"] = item.ID;
                foreach (SPField field in fields)
                {
                    object value = item[field.InternalName];
                    if (value is string && table.Columns[field.InternalName].DataType != typeof(string))
                        value = ((string)value).Length == 0 ? null : field.GetFieldValue((string)value);
                    else if (field is SPFieldLookup && value != null)
                        value = field.GetFieldValueAsText(value);
                    row[field.InternalName] = value is DateTime || value is double || value is string ? value : value == null ? (object)DBNull.Value : Convert.ToString(value, CultureInfo.InvariantCulture);
                }
                table.Rows.Add(row);
            }
            return table;
        }
    }

    public partial class SPQuery
    {
        public SPQuery() { }

        /// <summary>A query of the view's CAML and scope.</summary>
        public SPQuery(SPView view)
        {
            Query = view.Query;
            if (view.Scope != SPViewScope.Default)
                ViewAttributes = "Scope=\"" + view.Scope + "\"";
        }

        /// <summary>The most items GetItems returns; 0 for all.</summary>
        public uint RowLimit { get; set; }
        /// <summary>The FieldRef elements of the fields to give.</summary>
        public string ViewFields { get; set; }
    }

    public partial class SPSite
    {
        /// <summary>The site collection's web with that ID; none throws.</summary>
        public SPWeb OpenWeb(Guid id)
        {
            SPWeb web = webs.Find(w => w.ID == id);
            if (web == null)
                throw new FileNotFoundException("No web " + id + " in " + Url);
            return web;
        }
    }

    public partial class SPWeb
    {
        /// <summary>Nothing to release: the farm is in memory.</summary>
        public void Close() { }
    }
}
