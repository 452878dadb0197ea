// Stand-in for SharePoint Server's fields (columns) of a list: the field collection, SPField with
// its schema attributes (GetFieldAttributeValue / SetFieldAttributeValue, non-public as in
// SharePoint, reached by reflection) and its custom properties (GetCustomProperty /
// SetCustomProperty), and the field types the solution's columns derive from. A field type is made
// through its (SPFieldCollection, typeName, displayName) constructor; the field objects of a list
// are kept, so a change made through one is seen by every reader.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Web;
using System.Xml;
using Microsoft.SharePoint.WebControls;

namespace Microsoft.SharePoint
{
    public enum SPDateTimeFieldFormatType { DateOnly, DateTime }
    public enum SPChoiceFormatType { Dropdown, RadioButtons }
    public enum SPNumberFormatTypes { Automatic = -1, NoDecimal, OneDecimal, TwoDecimals, ThreeDecimals, FourDecimals, FiveDecimals }

    public class SPFieldValidationException : ArgumentException
    {
        public SPFieldValidationException(string message) : base(message) { }
    }

    /// <summary>IDs of SharePoint's built-in fields the solution compares with.</summary>
    public static class SPBuiltInFieldId
    {
        public static readonly Guid StartDate = new Guid("64cd368d-2f95-4bfc-a1f9-8d4324ecb007");
        public static readonly Guid EndDate = new Guid("2684f9f2-54be-429f-ba06-76754fc056bf");
    }

    public partial class SPFieldCollection : List<SPField>
    {
        internal SPFieldCollection(SPList list) { List = list; }

        internal SPList List { get; private set; }
        public SPWeb Web { get { return List == null ? null : List.ParentWeb; } }

        public SPField this[string name]
        {
            get
            {
                SPField field = Named(name);
                if (field == null)
                    throw new ArgumentException("Field does not exist: " + name);
                return field;
            }
        }

        public SPField this[Guid id]
        {
            get
            {
                SPField field = Find(f => f.Id == id);
                if (field == null)
                    throw new ArgumentException("Field does not exist: " + id);
                return field;
            }
        }

        internal SPField Named(string name)
        {
            return Find(f => f.Title == name || f.InternalName == name);
        }

        /// <summary>The field with the name as title or internal name; none throws.</summary>
        public SPField GetField(string name) { return this[name]; }

        public SPField TryGetFieldByStaticName(string staticName) { return Find(f => f.StaticName == staticName); }

        /// <summary>True when a field has the name as its title or internal name.</summary>
        public bool ContainsField(string name) { return Named(name) != null; }

        /// <summary>A new field of the built-in type named (an SPFieldType name) or of a registered type (SPFieldTypes.cs); other names give a plain SPField.</summary>
        public SPField CreateNewField(string typeName, string displayName)
        {
            SPFieldType type;
            if (!Enum.TryParse(typeName, out type))
            {
                SPFieldTypeDefinition registered = new SPFieldTypeDefinitionCollection()[typeName];
                return registered == null ? new SPField(this, typeName, displayName) : registered.CreateField(this, displayName);
            }
            switch (type)
            {
                case SPFieldType.Text: return new SPFieldText(this, displayName);
                case SPFieldType.Note: return new SPFieldMultiLineText(this, displayName);
                case SPFieldType.Boolean: return new SPFieldBoolean(this, displayName);
                case SPFieldType.Number: return new SPFieldNumber(this, displayName);
                case SPFieldType.DateTime: return new SPFieldDateTime(this, displayName);
                case SPFieldType.Choice: return new SPFieldChoice(this, displayName);
                case SPFieldType.MultiChoice: return new SPFieldMultiChoice(this, displayName);
                default: return new SPFieldLookup(this, displayName);
            }
        }

        /// <summary>Adds the field with its title as internal (and static) name; returns that name.</summary>
        public new string Add(SPField field)
        {
            field.InternalName = field.InternalName ?? field.Title;
            field.StaticName = field.StaticName ?? field.InternalName;
            base.Add(field);
            return field.InternalName;
        }
    }

    public partial class SPField
    {
        readonly Dictionary<string, string> attributes = new Dictionary<string, string>();
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public SPField(SPFieldCollection fields, string typeName, string displayName)
        {
            Fields = fields;
            Id = Guid.NewGuid();
            TypeAsString = typeName;
            Title = displayName;
            ShowInNewForm = true;
        }

        public Guid Id { get; private set; }
        public string Title { get; set; }
        public string InternalName { get; internal set; }
        public string StaticName { get; set; }
        public string TypeAsString { get; private set; }
        public bool Required { get; set; }
        public string DefaultValue { get; set; }
        public string DefaultFormula { get; set; }
        public bool ShowInNewForm { get; set; }
        public bool Hidden { get; set; }
        public bool ReadOnlyField { get; set; }
        /// <summary>Text direction: "ltr", "rtl" or "none".</summary>
        public string Direction { get; set; }
        public string IMEMode { get; set; }
        public virtual string JSLink { get; set; }
        internal SPFieldCollection Fields { get; private set; }
        public SPList ParentList { get { return Fields == null ? null : Fields.List; } }

        public virtual Type FieldValueType { get { return typeof(string); } }

        /// <summary>The control that renders the field in a form; the stand-in has none of SharePoint's own.</summary>
        public virtual BaseFieldControl FieldRenderingControl { get { return null; } }

        /// <summary>The stored text as the field's value.</summary>
        public virtual object GetFieldValue(string value) { return value; }

        public virtual string GetFieldValueAsText(object value) { return value == null ? "" : Convert.ToString(value, CultureInfo.CurrentCulture); }

        public virtual string GetFieldValueAsHtml(object value) { return HttpUtility.HtmlEncode(GetFieldValueAsText(value)); }

        public virtual string GetFieldValueForEdit(object value) { return GetFieldValueAsText(value); }

        /// <summary>The value as the text that is stored.</summary>
        public virtual string GetValidatedString(object value) { return value == null ? "" : Convert.ToString(value, CultureInfo.InvariantCulture); }

        /// <summary>A custom property of the field, or null when it has none of that name.</summary>
        public object GetCustomProperty(string propertyName)
        {
            object value;
            return properties.TryGetValue(propertyName, out value) ? value : null;
        }

        public void SetCustomProperty(string propertyName, object propertyValue) { properties[propertyName] = propertyValue; }

        /// <summary>An attribute of the field's schema, or null.</summary>
        internal string GetFieldAttributeValue(string attrName)
        {
            string value;
            return attributes.TryGetValue(attrName, out value) ? value : null;
        }

        /// <summary>Sets an attribute of the field's schema; null removes it.</summary>
        internal void SetFieldAttributeValue(string attrName, string attrValue)
        {
            if (attrValue == null)
                attributes.Remove(attrName);
            else
                attributes[attrName] = attrValue;
        }

        /// <summary>Called once the field has been updated.</summary>
        public virtual void OnUpdated() { }

        /// <summary>Saves the field (its settings are kept as set) and then calls OnUpdated.</summary>
        public void Update() { OnUpdated(); }

        /// <summary>Saves the field's settings from within the field type.</summary>
        protected void UpdateInternal() { Update(); }
    }

    public partial class SPFieldText : SPField
    {
        public SPFieldText(SPFieldCollection fields, string fieldName) : this(fields, SPFieldType.Text.ToString(), fieldName) { }
        public SPFieldText(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { MaxLength = 255; }

        public int MaxLength { get; set; }
    }

    public partial class SPFieldMultiLineText : SPField
    {
        public SPFieldMultiLineText(SPFieldCollection fields, string fieldName) : this(fields, SPFieldType.Note.ToString(), fieldName) { }
        public SPFieldMultiLineText(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { NumberOfLines = 6; }

        public bool RichText { get; set; }
        public int NumberOfLines { get; set; }
        /// <summary>New text is added to the item's versions instead of replacing the value.</summary>
        public bool AppendOnly { get; set; }
        public bool UnlimitedLengthInDocumentLibrary { get; set; }
    }

    public partial class SPFieldBoolean : SPField
    {
        public SPFieldBoolean(SPFieldCollection fields, string fieldName) : this(fields, SPFieldType.Boolean.ToString(), fieldName) { }
        public SPFieldBoolean(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        /// <summary>The field a survey jumps to after a yes (no) answer.</summary>
        public string JumpToYesField { get; set; }
        public string JumpToNoField { get; set; }

        public override Type FieldValueType { get { return typeof(bool); } }

        /// <summary>"1" or "true" (any case) is true, anything else false.</summary>
        public override object GetFieldValue(string value)
        {
            return value == "1" || string.Equals(value, bool.TrueString, StringComparison.OrdinalIgnoreCase);
        }
    }

    public partial class SPFieldNumber : SPField
    {
        public SPFieldNumber(SPFieldCollection fields, string fieldName) : this(fields, SPFieldType.Number.ToString(), fieldName) { }
        public SPFieldNumber(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName)
        {
            MinimumValue = double.MinValue;
            MaximumValue = double.MaxValue;
            DisplayFormat = SPNumberFormatTypes.Automatic;
        }

        /// <summary>double.MinValue (double.MaxValue) when there is no bound.</summary>
        public double MinimumValue { get; set; }
        public double MaximumValue { get; set; }
        public SPNumberFormatTypes DisplayFormat { get; set; }
        public bool ShowAsPercentage { get; set; }

        public override Type FieldValueType { get { return typeof(double); } }

        /// <summary>The stored number (invariant text); empty gives null.</summary>
        public override object GetFieldValue(string value)
        {
            return string.IsNullOrEmpty(value) ? null : (object)double.Parse(value, CultureInfo.InvariantCulture);
        }

        /// <summary>The number as GetFieldValueAsHtml(value, culture, ...) writes it, not encoded.</summary>
        public override string GetFieldValueAsText(object value)
        {
            return value is double ? HttpUtility.HtmlDecode(GetFieldValueAsHtml((double)value, CultureInfo.CurrentCulture, ShowAsPercentage, DisplayFormat)) : base.GetFieldValueAsText(value);
        }

        /// <summary>The number as typed in: a percentage times 100.</summary>
        public override string GetFieldValueForEdit(object value)
        {
            return value is double ? ((double)value * (ShowAsPercentage ? 100 : 1)).ToString(CultureInfo.CurrentCulture) : base.GetFieldValueForEdit(value);
        }

        /// <summary>The number with the format's decimals (all of them when Automatic), times 100 with "%" as percentage, HTML-encoded.</summary>
        public static string GetFieldValueAsHtml(double value, CultureInfo culture, bool showAsPercentage, SPNumberFormatTypes format)
        {
            if (showAsPercentage)
                value *= 100;
            string text = format == SPNumberFormatTypes.Automatic ? value.ToString(culture) : value.ToString("N" + (int)format, culture);
            return HttpUtility.HtmlEncode(showAsPercentage ? text + "%" : text);
        }
    }

    public partial class SPFieldDecimal : SPFieldNumber
    {
        public SPFieldDecimal(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }
    }

    public partial class SPFieldDateTime : SPField
    {
        public SPFieldDateTime(SPFieldCollection fields, string fieldName) : this(fields, SPFieldType.DateTime.ToString(), fieldName) { }
        public SPFieldDateTime(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName)
        {
            DisplayFormat = SPDateTimeFieldFormatType.DateTime;
        }

        public SPDateTimeFieldFormatType DisplayFormat { get; set; }
        /// <summary>None: the web's calendar.</summary>
        public SPCalendarType CalendarType { get; set; }

        public override Type FieldValueType { get { return typeof(DateTime); } }

        /// <summary>The date (and time, unless the format is date only) in the current culture's short form.</summary>
        public override string GetFieldValueAsText(object value)
        {
            return value is DateTime ? ((DateTime)value).ToString(DisplayFormat == SPDateTimeFieldFormatType.DateOnly ? "d" : "g", CultureInfo.CurrentCulture) : base.GetFieldValueAsText(value);
        }

        /// <summary>The stored date (ISO 8601 or invariant text); empty gives null.</summary>
        public override object GetFieldValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;
            return DateTime.Parse(value, CultureInfo.InvariantCulture);
        }
    }

    public partial class SPFieldMultiChoice : SPField
    {
        public SPFieldMultiChoice(SPFieldCollection fields, string fieldName) : this(fields, SPFieldType.MultiChoice.ToString(), fieldName) { }
        public SPFieldMultiChoice(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName)
        {
            Choices = new StringCollection();
            ChoicesJumpTo = new StringCollection();
        }

        public StringCollection Choices { get; private set; }
        /// <summary>The MAPPINGS XML of the choices' stored values, or null.</summary>
        public string Mappings { get; set; }
        public bool FillInChoice { get; set; }
        /// <summary>The field a survey jumps to after each choice (by index), and after a fill-in value.</summary>
        public StringCollection ChoicesJumpTo { get; private set; }
        public string FillinChoiceJumpTo { get; set; }

        public override Type FieldValueType { get { return typeof(SPFieldMultiChoiceValue); } }

        /// <summary>The stored ";#a;#b;#" as its choices; empty gives null.</summary>
        public override object GetFieldValue(string value) { return string.IsNullOrEmpty(value) ? null : new SPFieldMultiChoiceValue(value); }

        /// <summary>The chosen values joined by "; ".</summary>
        public override string GetFieldValueAsText(object value)
        {
            SPFieldMultiChoiceValue choices = value as SPFieldMultiChoiceValue ?? new SPFieldMultiChoiceValue(Convert.ToString(value));
            string[] texts = new string[choices.Count];
            for (int i = 0; i < texts.Length; i++)
                texts[i] = choices[i];
            return string.Join("; ", texts);
        }

        /// <summary>Adds a choice the field does not have yet.</summary>
        public void AddChoice(string choice)
        {
            if (!Choices.Contains(choice))
                Choices.Add(choice);
        }

        /// <summary>The choices as the CHOICES node of the field's schema (made from Choices on each read).</summary>
        protected XmlNode NodeChoices
        {
            get
            {
                XmlElement node = new XmlDocument().CreateElement("CHOICES");
                foreach (string choice in Choices)
                    node.AppendChild(node.OwnerDocument.CreateElement("CHOICE")).InnerText = choice;
                return node;
            }
        }
    }

    public partial class SPFieldChoice : SPFieldMultiChoice
    {
        public SPFieldChoice(SPFieldCollection fields, string fieldName) : this(fields, SPFieldType.Choice.ToString(), fieldName) { }
        public SPFieldChoice(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName) { }

        public SPChoiceFormatType EditFormat { get; set; }

        public override Type FieldValueType { get { return typeof(string); } }

        /// <summary>The stored choice as it is.</summary>
        public override object GetFieldValue(string value) { return value; }
    }

    public partial class SPFieldLookup : SPField
    {
        public SPFieldLookup(SPFieldCollection fields, string fieldName) : this(fields, SPFieldType.Lookup.ToString(), fieldName) { }
        public SPFieldLookup(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName)
        {
            LookupWebId = fields != null && fields.Web != null ? fields.Web.ID : Guid.Empty;
        }

        /// <summary>The target list: its ID, title or URL, or "Self", "UserInfo", "Docs".</summary>
        public string LookupList { get; set; }
        /// <summary>The shown field of the target list (internal name or ID).</summary>
        public string LookupField { get; set; }
        /// <summary>The web of the target list; the field's own web unless set.</summary>
        public Guid LookupWebId { get; set; }
        /// <summary>The ID of the primary lookup field when this is a dependent lookup, else null.</summary>
        public string PrimaryFieldId { get; set; }
        /// <summary>The field counts the items that look up this item instead of holding a value.</summary>
        public bool CountRelated { get; set; }

        /// <summary>Kept as the schema's Mult attribute ("TRUE"/"FALSE").</summary>
        public virtual bool AllowMultipleValues
        {
            get { return string.Equals(GetFieldAttributeValue("Mult"), "TRUE", StringComparison.OrdinalIgnoreCase); }
            set { SetFieldAttributeValue("Mult", value ? "TRUE" : "FALSE"); }
        }

        public override Type FieldValueType { get { return AllowMultipleValues ? typeof(SPFieldLookupValueCollection) : typeof(SPFieldLookupValue); } }

        /// <summary>The stored "id;#text" as a lookup value (a collection when multiple); empty gives null.</summary>
        public override object GetFieldValue(string value)
        {
            if (string.IsNullOrEmpty(value))
                return null;
            return AllowMultipleValues ? (object)new SPFieldLookupValueCollection(value) : new SPFieldLookupValue(value);
        }

        /// <summary>The looked-up texts joined by "; ".</summary>
        public override string GetFieldValueAsText(object value)
        {
            if (value is string)
                value = GetFieldValue((string)value);
            SPFieldLookupValueCollection values = value as SPFieldLookupValueCollection;
            if (values != null)
                return string.Join("; ", values.ConvertAll(v => v.LookupValue));
            return value is SPFieldLookupValue ? ((SPFieldLookupValue)value).LookupValue : base.GetFieldValueAsText(value);
        }

        /// <summary>A counting lookup shows its count, read-only.</summary>
        public override BaseFieldControl FieldRenderingControl
        {
            get { return CountRelated ? new ComputedField { FieldName = InternalName } : base.FieldRenderingControl; }
        }
    }
}
