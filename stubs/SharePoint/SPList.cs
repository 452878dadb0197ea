// Stand-in for SharePoint Server's lists, items and CAML queries (fields: SPField.cs): a web's
// lists kept in memory, items holding their values by field internal name (a field's title finds it
// too; names no field has are kept as given; a lookup field set to an item ID keeps "id;#text" of
// the target item; a text that a number or date column cannot convert is refused), and GetItems
// evaluating a CAML Where of Eq, Neq, Lt, Gt, Leq, Geq, BeginsWith, Contains, And, Or on FieldRef
// Name or ID (LookupId compares a lookup's ID), sorting by its OrderBy, up to the query's RowLimit,
// with the fields of its ViewFields (see GetDataTable).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Workflow;

namespace Microsoft.SharePoint
{
    public enum SPListTemplateType { GenericList, Tasks, UserInformation, WorkflowHistory, DocumentLibrary, Events, Posts, CallTrack, Circulation }
    public enum SPFieldType { DateTime, Choice, Text, Note, Boolean, Number, MultiChoice, Lookup }

    public partial class SPListCollection : List<SPList>
    {
        readonly SPWeb web;

        internal SPListCollection(SPWeb web) { this.web = web; }

        public SPList this[string title]
        {
            get { return Found(TryGetList(title), title); }
        }

        public SPList this[Guid id]
        {
            get { return Found(Find(l => l.ID == id), id.ToString()); }
        }

        static SPList Found(SPList list, string what)
        {
            if (list == null)
                throw new ArgumentException("List does not exist: " + what);
            return list;
        }

        public SPList TryGetList(string title)
        {
            return Find(l => string.Equals(l.Title, title, StringComparison.OrdinalIgnoreCase));
        }

        public Guid Add(string title, string description, SPListTemplateType templateType)
        {
            SPList list = new SPList(web, title, templateType) { Description = description };
            Add(list);
            return list.ID;
        }
    }

    public partial class SPList
    {
        int lastId;

        internal SPList(SPWeb web, string title, SPListTemplateType template)
        {
            ParentWeb = web;
            ID = Guid.NewGuid();
            Title = title;
            BaseTemplate = template;
            Fields = new SPFieldCollection(this);
            Items = new SPListItemCollection(this);
            WorkflowAssociations = new SPWorkflowAssociationCollection();
        }

        public Guid ID { get; private set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public SPListTemplateType BaseTemplate { get; private set; }
        public bool Hidden { get; set; }
        public SPWeb ParentWeb { get; private set; }
        public SPFieldCollection Fields { get; private set; }
        /// <summary>The saved items; Items.Add() makes a new one that Update saves.</summary>
        public SPListItemCollection Items { get; private set; }
        public SPWorkflowAssociationCollection WorkflowAssociations { get; private set; }

        public SPListItem GetItemById(int id)
        {
            SPListItem item = Items.Find(i => i.ID == id);
            if (item == null)
                throw new ArgumentException("Item does not exist: " + id);
            return item;
        }

        /// <summary>The items that the query's Where matches (all of them without one), in its OrderBy's order (else by ID).</summary>
        public SPListItemCollection GetItems(SPQuery query)
        {
            XElement caml = XElement.Parse("<Query>" + query.Query + "</Query>"), where = caml.Element("Where"), orderBy = caml.Element("OrderBy");
            IEnumerable<SPListItem> items = Items.Where(i => where == null || Matches(i, where.Elements().First())).OrderBy(i => i.ID);
            foreach (XElement by in orderBy == null ? new XElement[0] : orderBy.Elements("FieldRef").Reverse())
            {
                string name = FieldName(by);
                Comparison<SPListItem> order = (x, y) => Order(Values(x[name], false).FirstOrDefault(), Values(y[name], false).FirstOrDefault());
                if (string.Equals((string)by.Attribute("Ascending"), "False", StringComparison.OrdinalIgnoreCase))
                    items = items.OrderByDescending(i => i, Comparer<SPListItem>.Create(order));
                else
                    items = items.OrderBy(i => i, Comparer<SPListItem>.Create(order));
            }
            SPListItemCollection result = new SPListItemCollection(this);
            result.AddRange(items.Take(query.RowLimit == 0 ? int.MaxValue : (int)query.RowLimit));
            if (!string.IsNullOrEmpty(query.ViewFields))
                result.ViewFields = XElement.Parse("<ViewFields>" + query.ViewFields + "</ViewFields>").Elements("FieldRef").Select(f => Fields.Named(FieldName(f))).Where(f => f != null).ToList();
            return result;
        }

        /// <summary>The name of the field that a FieldRef names by Name, or by ID ("ID" itself when no field has it).</summary>
        string FieldName(XElement fieldRef)
        {
            Guid id;
            string name = (string)fieldRef.Attribute("Name");
            if (name == null && Guid.TryParse((string)fieldRef.Attribute("ID"), out id))
                name = Fields.Where(f => f.Id == id).Select(f => f.InternalName).FirstOrDefault();
            return name ?? (string)fieldRef.Attribute("ID");
        }

        bool Matches(SPListItem item, XElement e)
        {
            string op = e.Name.LocalName;
            if (op == "And")
                return e.Elements().All(c => Matches(item, c));
            if (op == "Or")
                return e.Elements().Any(c => Matches(item, c));
            XElement fieldRef = e.Element("FieldRef"), value = e.Element("Value");
            bool lookupId = string.Equals((string)fieldRef.Attribute("LookupId"), "True", StringComparison.OrdinalIgnoreCase);
            return Values(item[FieldName(fieldRef)], lookupId).Any(v => Compare(op, v, value.Value, (string)value.Attribute("Type")));
        }

        /// <summary>Numbers by value, dates by time, other text ignoring case; no value first.</summary>
        static int Order(string x, string y)
        {
            double a, b;
            if (double.TryParse(x, NumberStyles.Float, CultureInfo.InvariantCulture, out a) && double.TryParse(y, NumberStyles.Float, CultureInfo.InvariantCulture, out b))
                return a.CompareTo(b);
            return string.Compare(x, y, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>A value as text; a lookup or user value "id;#text[;#id;#text...]" gives its IDs or texts.</summary>
        static IEnumerable<string> Values(object value, bool lookupId)
        {
            if (value == null)
                return new string[0];
            string text = value is DateTime ? ((DateTime)value).ToString("s") : Convert.ToString(value, CultureInfo.InvariantCulture);
            if (!text.Contains(";#"))
                return new[] { text };
            string[] parts = text.Split(new[] { ";#" }, StringSplitOptions.None);
            return parts.Where((p, i) => i % 2 == (lookupId ? 0 : 1));
        }

        static bool Compare(string op, string actual, string expected, string type)
        {
            double x, y;
            DateTime dx, dy;
            int c;
            if (double.TryParse(actual, NumberStyles.Float, CultureInfo.InvariantCulture, out x) && double.TryParse(expected, NumberStyles.Float, CultureInfo.InvariantCulture, out y))
                c = x.CompareTo(y);
            else if (type == "DateTime" && DateTime.TryParse(actual, CultureInfo.InvariantCulture, DateTimeStyles.None, out dx) && DateTime.TryParse(expected, CultureInfo.InvariantCulture, DateTimeStyles.None, out dy))
                c = dx.CompareTo(dy);
            else
                c = string.Compare(actual, expected, StringComparison.OrdinalIgnoreCase);
            switch (op)
            {
                case "Eq": return c == 0;
                case "Neq": return c != 0;
                case "Lt": return c < 0;
                case "Gt": return c > 0;
                case "Leq": return c <= 0;
                case "Geq": return c >= 0;
                case "BeginsWith": return actual.StartsWith(expected, StringComparison.OrdinalIgnoreCase);
                case "Contains": return actual.IndexOf(expected, StringComparison.OrdinalIgnoreCase) >= 0;
            }
            throw new NotSupportedException("CAML operator " + op);
        }

        /// <summary>The list's properties are kept as they are set; there is nothing more to save.</summary>
        public void Update() { }

        internal int NextId() { return ++lastId; }
    }

    public partial class SPListItemCollection : List<SPListItem>
    {
        readonly SPList list;

        internal SPListItemCollection(SPList list) { this.list = list; }

        /// <summary>The fields of the query's ViewFields, or null for all of them.</summary>
        internal List<SPField> ViewFields { get; set; }

        /// <summary>A new item of the list, saved by its Update.</summary>
        public SPListItem Add() { return new SPListItem(list); }
    }

    public partial class SPListItem
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal SPListItem(SPList list) { ParentList = list; }

        public SPList ParentList { get; private set; }
        public int ID { get; private set; }

        /// <summary>A value by field internal name or title; "ID" is the item's ID. A text set on a number or date column must convert to
        /// the column's type: else the set throws (FormatException) and the item keeps its value.</summary>
        public object this[string name]
        {
            get
            {
                if (name == "ID")
                    return ID;
                object value;
                values.TryGetValue(Key(name), out value);
                return value;
            }
            set
            {
                SPField field = ParentList.Fields.Named(name);
                if (value is string && field != null && (field.FieldValueType == typeof(double) || field.FieldValueType == typeof(DateTime)))
                    field.GetFieldValue((string)value);
                values[Key(name)] = LookupText(field as SPFieldLookup, value);
            }
        }

        /// <summary>A lookup set to an item ID (as SharePoint keeps it) is "id;#text" of the target item's shown field.</summary>
        static object LookupText(SPFieldLookup field, object value)
        {
            if (field == null || !(value is int) || field.LookupList == null)
                return value;
            SPWeb web = field.ParentList.ParentWeb;
            Guid id;
            SPList target = Guid.TryParse(field.LookupList, out id) ? web.Lists[id] : web.Lists[field.LookupList];
            return value + ";#" + target.GetItemById((int)value)[field.LookupField ?? "Title"];
        }

        string Key(string name)
        {
            SPField field = ParentList.Fields.Named(name);
            return field != null ? field.InternalName : name;
        }

        /// <summary>Saves the item: a new one gets the list's next ID and joins its items.</summary>
        public void Update()
        {
            if (ID != 0)
                return;
            ID = ParentList.NextId();
            ParentList.Items.Add(this);
        }
    }

    public partial class SPQuery
    {
        /// <summary>The CAML Where (and more) inside a query.</summary>
        public string Query { get; set; }
        public string ViewAttributes { get; set; }
    }
}
