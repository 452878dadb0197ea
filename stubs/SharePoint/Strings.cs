// Stand-in for SharePoint Server's own resource strings (SPResource: the stand-in's English texts
// for the keys the solution asks for, formatted with the given values) and its HTTP encoding
// helpers (SPHttpUtility).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Web;

namespace Microsoft.SharePoint
{
    public static class SPResource
    {
        static readonly Dictionary<string, string> texts = new Dictionary<string, string>
        {
            { "MissingRequiredField", "You must specify a value for this required field." },
            { "NumberIncorrectFormat", "The value of this field is not a valid number." },
            { "NumberFieldValueOverflow", "The value of this field is too large or too small." },
            { "NumberFieldGreaterRangeError", "The value of this field must be greater than or equal to {0}." },
            { "NumberFieldLessRangeError", "The value of this field must be less than or equal to {0}." },
            { "NumberFieldRangeError", "The value of this field must be between {0} and {1}." },
            { "InputLengthGreaterThanMaxLength", "The value of this field may not contain more than {0} characters." },
            { "ChoiceFieldFillInChoiceText", "Specify your own value:" },
            { "FillInOptionTextTooltip", "{0}: {1}" },
            { "DropDownChoiceDropDownToolTip", "Choose from the list" },
            { "DropDownChoiceButtonToolTip", "Choose a value from the list" },
            { "WelteraDateTimeFieldInvalidValue", "The value of this field is not a valid date." },
            { "StartDateAfterEndDate", "The end date must be after the start date." },
            { "InvalidControlTemplate", "The control template has no control with the ID {0}." },
        };

        /// <summary>The text of the key with the values put in; an unknown key throws.</summary>
        public static string GetString(string name, params object[] values)
        {
            string text;
            if (!texts.TryGetValue(name, out text))
                throw new KeyNotFoundException("No SharePoint resource string " + name);
            return string.Format(CultureInfo.CurrentCulture, text, values);
        }
    }
}

namespace Microsoft.SharePoint.Utilities
{
    public static class SPHttpUtility
    {
        public static string HtmlEncode(string value) { return HttpUtility.HtmlEncode(value); }

        public static string HtmlDecode(string value) { return HttpUtility.HtmlDecode(value); }

        /// <summary>The text as it is: marks text that is encoded where it is written.</summary>
        public static string NoEncode(string value) { return value; }

        /// <summary>The text for inside a quoted JavaScript string: quotes, backslashes, line breaks and markup characters escaped.</summary>
        public static string EcmaScriptStringLiteralEncode(string value)
        {
            StringBuilder sb = new StringBuilder();
            foreach (char c in value ?? "")
            {
                if (c == '\\' || c == '\'' || c == '"' || c == '<' || c == '>' || c == '&' || c < ' ')
                    sb.AppendFormat(CultureInfo.InvariantCulture, "\\u{0:x4}", (int)c);
                else
                    sb.Append(c);
            }
            return sb.ToString();
        }
    }
}
