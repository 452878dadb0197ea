// Stand-in for SharePoint Server's lists, items and CAML queries (fields: SPField.cs): a web's
// lists kept in memory, items holding their values by field internal name (a field's title finds it
// too; names no field has are kept as given), and GetItems evaluating a CAML Where of Eq, Neq, Lt,
// Gt, Leq, Geq, BeginsWith, Contains, And, Or on FieldRef Name (LookupId compares a lookup's ID), up
// to the query's RowLimit.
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

        /// <summary>The items that the query's Where matches (all of them without one).</summary>
        public SPListItemCollection GetItems(SPQuery query)
        {
            XElement where = string.IsNullOrEmpty(query.Query) ? null : XElement.Parse("<Query>" + query.Query + "</Query>").Element("Where");
            SPListItemCollection result = new SPListItemCollection(this);
            result.AddRange(Items.Where(i => where == null || Matches(i, where.Elements().First())).Take(query.RowLimit == 0 ? int.MaxValue : (int)query.RowLimit));
            return result;
        }

        static bool Matches(SPListItem item, XElement e)
        {
            string op = e.Name.LocalName;
            if (op == "And")
                return e.Elements().All(c => Matches(item, c));
            if (op == "Or")
                return e.Elements().Any(c => Matches(item, c));
            XElement fieldRef = e.Element("FieldRef"), value = e.Element("Value");
            bool lookupId = string.Equals((string)fieldRef.Attribute("LookupId"), "True", StringComparison.OrdinalIgnoreCase);
            return Values(item[(string)fieldRef.Attribute("Name")], lookupId).Any(v => Compare(op, v, value.Value, (string)value.Attribute("Type")));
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

        /// <summary>A new item of the list, saved by its Update.</summary>
        public SPListItem Add() { return new SPListItem(list); }
    }

    public partial class SPListItem
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();

        internal SPListItem(SPList list) { ParentList = list; }

        public SPList ParentList { get; private set; }
        public int ID { get; private set; }

        /// <summary>A value by field internal name or title; "ID" is the item's ID.</summary>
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
            set { values[Key(name)] = value; }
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
