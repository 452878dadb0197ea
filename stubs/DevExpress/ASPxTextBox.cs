// Stand-in for DevExpress's ASP.NET editors: the text editors. The text box (input type=text,
// checked against its mask), the memo (textarea), the spin editor (a number within
// MinValue..MaxValue) and the date editor (a date within MinDate..MaxDate). Numbers and dates are
// written and read in the current culture; text that does not parse is kept and fails Validate.
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Web.UI;

namespace DevExpress.Web.ASPxEditors
{
    public abstract class ASPxTextBoxBase : ASPxEdit
    {
        public int MaxLength { get; set; }
        /// <summary>Shown in the empty input (placeholder).</summary>
        public string NullText { get; set; }

        /// <summary>The value as written in the input.</summary>
        public string Text
        {
            get { return Value == null ? "" : FormatValue(Value); }
            set { Value = value; }
        }

        /// <summary>A text is parsed into the editor's kind of value; an empty one is no value, one that does not parse stays text.</summary>
        public override object Value
        {
            get { return base.Value; }
            set
            {
                string text = value as string;
                base.Value = text == null ? value : text.Length == 0 ? null : Parse(text) ?? text;
            }
        }

        /// <summary>The value a text stands for, or null when it does not parse.</summary>
        protected virtual object Parse(string text) { return text; }

        protected virtual string FormatValue(object value) { return Convert.ToString(value, CultureInfo.CurrentCulture); }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Input; } }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            if (TagKey == HtmlTextWriterTag.Input)
            {
                writer.AddAttribute(HtmlTextWriterAttribute.Type, "text");
                writer.AddAttribute(HtmlTextWriterAttribute.Value, Text);
                if (MaxLength > 0) writer.AddAttribute(HtmlTextWriterAttribute.Maxlength, MaxLength.ToString(CultureInfo.InvariantCulture));
            }
            if (!string.IsNullOrEmpty(NullText)) writer.AddAttribute("placeholder", NullText);
            if (ReadOnly) writer.AddAttribute(HtmlTextWriterAttribute.ReadOnly, "readonly");
        }

        protected override void LoadPostedValue(NameValueCollection values)
        {
            string posted = values[UniqueID];
            if (posted != null) Text = posted;
        }
    }

    public class MaskSettings
    {
        /// <summary>L stands for a letter, # for a digit; any other character stands for itself.</summary>
        public string Mask { get; set; }
    }

    public class ASPxTextBox : ASPxTextBoxBase
    {
        public MaskSettings MaskSettings { get; } = new MaskSettings();

        protected override bool IsValueValid()
        {
            string mask = MaskSettings.Mask, text = Text;
            if (string.IsNullOrEmpty(mask)) return true;
            if (text.Length != mask.Length) return false;
            for (int i = 0; i < mask.Length; i++)
            {
                char m = mask[i], c = text[i];
                if (m == 'L' ? !char.IsLetter(c) : m == '#' ? !char.IsDigit(c) : c != m) return false;
            }
            return true;
        }
    }

    public class ASPxMemo : ASPxTextBoxBase
    {
        public int Rows { get; set; }
        public int Columns { get; set; }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Textarea; } }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (Rows > 0) writer.AddAttribute(HtmlTextWriterAttribute.Rows, Rows.ToString(CultureInfo.InvariantCulture));
            if (Columns > 0) writer.AddAttribute(HtmlTextWriterAttribute.Cols, Columns.ToString(CultureInfo.InvariantCulture));
        }

        protected override void RenderContents(HtmlTextWriter writer) { writer.WriteEncodedText(Text); }
    }

    public enum SpinEditNumberType { Float, Integer }

    public class ASPxSpinEdit : ASPxTextBoxBase
    {
        /// <summary>MinValue and MaxValue bound the value when MinValue is below MaxValue.</summary>
        public decimal MinValue { get; set; }
        public decimal MaxValue { get; set; }
        /// <summary>Decimals shown; 0 shows the number as it is.</summary>
        public int DecimalPlaces { get; set; }
        public SpinEditNumberType NumberType { get; set; }

        /// <summary>A decimal (numbers set are converted).</summary>
        public override object Value
        {
            get { return base.Value; }
            set { base.Value = value == null || value is string ? value : Convert.ToDecimal(value, CultureInfo.InvariantCulture); }
        }

        protected override object Parse(string text)
        {
            decimal number;
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.CurrentCulture, out number) ? (object)number : null;
        }

        protected override string FormatValue(object value)
        {
            if (value is decimal && DecimalPlaces > 0) return ((decimal)value).ToString("F" + DecimalPlaces, CultureInfo.CurrentCulture);
            return base.FormatValue(value);
        }

        protected override bool IsValueValid()
        {
            if (!(Value is decimal)) return false;
            decimal number = (decimal)Value;
            return MinValue >= MaxValue || (number >= MinValue && number <= MaxValue);
        }
    }

    public enum EditFormat { Date, DateTime }

    public class ASPxDateEdit : ASPxTextBoxBase
    {
        public DateTime MinDate { get; set; } = DateTime.MinValue;
        public DateTime MaxDate { get; set; } = DateTime.MaxValue;
        public string DisplayFormatString { get; set; }
        /// <summary>The format of the input's text; without one, EditFormat picks the culture's.</summary>
        public string EditFormatString { get; set; }
        public EditFormat EditFormat { get; set; }
        /// <summary>Kept only: the input takes free text.</summary>
        public bool UseMaskBehavior { get; set; }

        /// <summary>DateTime.MinValue when there is no date.</summary>
        public DateTime Date
        {
            get { return Value is DateTime ? (DateTime)Value : DateTime.MinValue; }
            set { Value = value; }
        }

        protected override object Parse(string text)
        {
            DateTime date;
            if (DateTime.TryParseExact(text, Format, CultureInfo.CurrentCulture, DateTimeStyles.None, out date)
                || DateTime.TryParse(text, CultureInfo.CurrentCulture, DateTimeStyles.None, out date)) return date;
            return null;
        }

        private string Format
        {
            get
            {
                if (!string.IsNullOrEmpty(EditFormatString)) return EditFormatString;
                return EditFormat == EditFormat.Date ? "d" : "G";
            }
        }

        protected override string FormatValue(object value)
        {
            if (value is DateTime) return ((DateTime)value).ToString(Format, CultureInfo.CurrentCulture);
            return base.FormatValue(value);
        }

        protected override bool IsValueValid() { return Value is DateTime && Date >= MinDate && Date <= MaxDate; }
    }
}
