// Stand-in for SharePoint Server's field values: a multi-choice value (";#a;#b;#") and lookup values
// ("id;#text", several joined by ";#").
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint
{
    public partial class SPFieldMultiChoiceValue
    {
        public const string Delimiter = ";#";

        readonly List<string> choices = new List<string>();

        public SPFieldMultiChoiceValue() { }

        /// <summary>Reads ";#a;#b;#" (the outer delimiters may be missing); empty parts are skipped.</summary>
        public SPFieldMultiChoiceValue(string fieldValue)
        {
            choices.AddRange((fieldValue ?? "").Split(new[] { Delimiter }, StringSplitOptions.RemoveEmptyEntries));
        }

        public int Count { get { return choices.Count; } }

        public string this[int index] { get { return choices[index]; } }

        public void Add(string choice) { choices.Add(choice); }

        /// <summary>";#a;#b;#", or "" with no choice.</summary>
        public override string ToString()
        {
            return choices.Count == 0 ? "" : Delimiter + string.Join(Delimiter, choices) + Delimiter;
        }
    }

    public partial class SPFieldLookupValue
    {
        public SPFieldLookupValue(int lookupId, string lookupValue)
        {
            LookupId = lookupId;
            LookupValue = lookupValue;
        }

        /// <summary>Reads "id;#text"; text without ";#" is a value with ID 0.</summary>
        public SPFieldLookupValue(string fieldValue)
        {
            int i = (fieldValue ?? "").IndexOf(";#", StringComparison.Ordinal);
            if (i < 0)
            {
                LookupValue = fieldValue;
                return;
            }
            LookupId = int.Parse(fieldValue.Substring(0, i));
            LookupValue = fieldValue.Substring(i + 2);
        }

        public int LookupId { get; private set; }
        public string LookupValue { get; private set; }

        public override string ToString() { return LookupId + ";#" + LookupValue; }
    }

    public partial class SPFieldLookupValueCollection : List<SPFieldLookupValue>
    {
        public SPFieldLookupValueCollection() { }

        /// <summary>Reads "id;#text;#id;#text..."; a pair whose ID is no number is skipped.</summary>
        public SPFieldLookupValueCollection(string fieldValue)
        {
            string[] parts = (fieldValue ?? "").Split(new[] { ";#" }, StringSplitOptions.None);
            int id;
            for (int i = 0; i + 1 < parts.Length; i += 2)
                if (int.TryParse(parts[i], out id))
                    Add(new SPFieldLookupValue(id, parts[i + 1]));
        }

        public override string ToString() { return string.Join(";#", this.Select(v => v.ToString())); }
    }
}
