// Stand-in for DevExpress's ASP.NET editors: the editor base (a web control rendering a plain HTML
// input, taking its posted value back, keeping its value in view state) and its validation
// settings: required, regular expression, and each editor's own check (mask, range, format).
using System;
using System.Collections.Specialized;
using System.Text.RegularExpressions;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web
{
    public enum ErrorDisplayMode { Text, ImageWithTooltip }
}

namespace DevExpress.Web.ASPxEditors
{
    public class RequiredFieldSettings
    {
        public bool IsRequired { get; set; }
        public string ErrorText { get; set; }
    }

    public class RegularExpressionSettings
    {
        public string ValidationExpression { get; set; }
        public string ErrorText { get; set; }
    }

    public class ValidationSettings
    {
        public RequiredFieldSettings RequiredField { get; } = new RequiredFieldSettings();
        public RegularExpressionSettings RegularExpression { get; } = new RegularExpressionSettings();
        /// <summary>Shown when a failed check has no text of its own.</summary>
        public string ErrorText { get; set; }
        public bool SetFocusOnError { get; set; }
        /// <summary>Kept only: there is no client-side validation here.</summary>
        public bool ValidateOnLeave { get; set; }
        public DevExpress.Web.ErrorDisplayMode ErrorDisplayMode { get; set; }
        public ErrorTextPosition ErrorTextPosition { get; set; }
    }

    public abstract class ASPxEdit : WebControl, IPostBackDataHandler
    {
        public ValidationSettings ValidationSettings { get; } = new ValidationSettings();
        public bool ReadOnly { get; set; }
        public bool IsValid { get; private set; } = true;
        /// <summary>The text of the failed check after Validate.</summary>
        public string ErrorText { get; private set; }

        public virtual object Value
        {
            get { return ViewState["Value"]; }
            set { ViewState["Value"] = value; }
        }

        /// <summary>Checks that a required value is there, that a value matches the whole expression, then the editor's own rule.</summary>
        public void Validate()
        {
            string text = Convert.ToString(Value);
            string expression = ValidationSettings.RegularExpression.ValidationExpression;
            string error = null;
            if (text.Length == 0)
            {
                if (ValidationSettings.RequiredField.IsRequired) error = Message(ValidationSettings.RequiredField.ErrorText);
            }
            else if (!string.IsNullOrEmpty(expression))
            {
                Match match = Regex.Match(text, expression);
                if (!match.Success || match.Index != 0 || match.Length != text.Length) error = Message(ValidationSettings.RegularExpression.ErrorText);
            }
            if (error == null && text.Length > 0 && !IsValueValid()) error = Message(null);
            IsValid = error == null;
            ErrorText = error;
            if (!IsValid && ValidationSettings.SetFocusOnError && Page != null) Focus();
        }

        /// <summary>The editor's own rule for a non-empty value.</summary>
        protected virtual bool IsValueValid() { return true; }

        private string Message(string specific)
        {
            if (!string.IsNullOrEmpty(specific)) return specific;
            return string.IsNullOrEmpty(ValidationSettings.ErrorText) ? "Invalid value" : ValidationSettings.ErrorText;
        }

        /// <summary>Unposted inputs (an unticked box) still get LoadPostData.</summary>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            if (Page != null) Page.RegisterRequiresPostBack(this);
        }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            EnsureID();
            base.AddAttributesToRender(writer);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            RenderTail(writer);
            if (IsValid) return;
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "dxeError");
            writer.AddAttribute(HtmlTextWriterAttribute.Title, ErrorText);
            writer.RenderBeginTag(HtmlTextWriterTag.Span);
            writer.WriteEncodedText(ValidationSettings.ErrorDisplayMode == DevExpress.Web.ErrorDisplayMode.Text ? ErrorText : "!");
            writer.RenderEndTag();
        }

        /// <summary>What an editor writes after its input (a label).</summary>
        protected virtual void RenderTail(HtmlTextWriter writer) { }

        /// <summary>Takes the posted value from the form; a read-only editor keeps its own.</summary>
        protected abstract void LoadPostedValue(NameValueCollection values);

        bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            if (!ReadOnly && IsEnabled) LoadPostedValue(postCollection);
            return false;
        }

        void IPostBackDataHandler.RaisePostDataChangedEvent() { }
    }
}
