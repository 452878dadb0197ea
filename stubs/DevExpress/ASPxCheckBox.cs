// Stand-in for DevExpress's ASP.NET editors: the check box and radio button (an input with its
// label; the text is written as HTML, as the callers encode it themselves), the button and the
// hyperlink. Checked is kept in view state; radio buttons of one GroupName share one input name.
// Each writes its client object (ASPxClient.js) after its markup.
using System;
using System.Collections.Specialized;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxClasses;

namespace DevExpress.Web.ASPxEditors
{
    public class ASPxCheckBox : ASPxEdit
    {
        public ClientSideEvents ClientSideEvents { get; } = new ClientSideEvents();
        public string Text { get; set; }

        public bool Checked
        {
            get { return (bool)(ViewState["Checked"] ?? false); }
            set { ViewState["Checked"] = value; }
        }

        public override object Value
        {
            get { return Checked; }
            set { Checked = value is bool && (bool)value; }
        }

        protected virtual string InputType { get { return "checkbox"; } }

        protected virtual string InputName { get { return UniqueID; } }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Input; } }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, InputType);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, InputName);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, UniqueID);
            if (Checked) writer.AddAttribute(HtmlTextWriterAttribute.Checked, "checked");
            if (ReadOnly) writer.AddAttribute(HtmlTextWriterAttribute.Disabled, "disabled");
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            ClientSideEvents.Register(this);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            ClientSideEvents.RenderObject(writer, "CheckBox", ClientID, ClientID);
        }

        protected override void RenderTail(HtmlTextWriter writer)
        {
            if (string.IsNullOrEmpty(Text)) return;
            writer.AddAttribute(HtmlTextWriterAttribute.For, ClientID);
            writer.RenderBeginTag(HtmlTextWriterTag.Label);
            writer.Write(Text);
            writer.RenderEndTag();
        }

        protected override void LoadPostedValue(NameValueCollection values) { Checked = values[InputName] == UniqueID; }
    }

    public class ASPxRadioButton : ASPxCheckBox
    {
        public string GroupName { get; set; }

        protected override string InputType { get { return "radio"; } }

        /// <summary>The group's name within the naming container, or the button's own.</summary>
        protected override string InputName
        {
            get
            {
                if (string.IsNullOrEmpty(GroupName)) return UniqueID;
                int end = UniqueID.LastIndexOf(IdSeparator);
                return end < 0 ? GroupName : UniqueID.Substring(0, end + 1) + GroupName;
            }
        }
    }

    public class ASPxButton : WebControl
    {
        public ClientSideEvents ClientSideEvents { get; } = new ClientSideEvents();
        public string Text { get; set; }
        /// <summary>True posts the form (submit); false makes a plain button.</summary>
        public bool UseSubmitBehavior { get; set; } = true;

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.Input; } }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, UseSubmitBehavior ? "submit" : "button");
            writer.AddAttribute(HtmlTextWriterAttribute.Name, UniqueID);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, Text ?? "");
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            ClientSideEvents.Register(this);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            ClientSideEvents.RenderObject(writer, "Button", ClientID, ClientID);
        }
    }

    public class ASPxHyperLink : WebControl
    {
        public ClientSideEvents ClientSideEvents { get; } = new ClientSideEvents();
        public string Text { get; set; }
        public string NavigateUrl { get; set; }

        protected override HtmlTextWriterTag TagKey { get { return HtmlTextWriterTag.A; } }

        protected override void AddAttributesToRender(HtmlTextWriter writer)
        {
            base.AddAttributesToRender(writer);
            if (!string.IsNullOrEmpty(NavigateUrl)) writer.AddAttribute(HtmlTextWriterAttribute.Href, NavigateUrl);
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            ClientSideEvents.Register(this);
        }

        protected override void Render(HtmlTextWriter writer)
        {
            base.Render(writer);
            ClientSideEvents.RenderObject(writer, "HyperLink", ClientID, ClientID);
        }

        protected override void RenderContents(HtmlTextWriter writer) { writer.WriteEncodedText(Text ?? ""); }
    }
}
