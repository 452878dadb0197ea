// Stand-in for SharePoint Server's web controls: the layouts page base, and the menu and form
// controls whose texts the solution sets, each rendering its texts as plain HTML.
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    /// <summary>Base of the pages under /_layouts.</summary>
    public partial class LayoutsPageBase : Page { }

    public partial class FormattedString : Control
    {
        public string FormatText { get; set; }

        protected override void Render(HtmlTextWriter writer) { writer.WriteEncodedText(FormatText ?? ""); }
    }

    /// <summary>A titled section of a form, holding its controls (a user control, as pages declare it).</summary>
    [ParseChildren(false)]
    public partial class InputFormSection : UserControl
    {
        public string Title { get; set; }
        public string Description { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div class=\"ms-formsection\"><h3>{0}</h3><p>{1}</p>", HttpUtility.HtmlEncode(Title), HttpUtility.HtmlEncode(Description));
            RenderChildren(writer);
            writer.Write("</div>");
        }
    }

    /// <summary>A labelled control of a form section (a user control, as pages declare it).</summary>
    [ParseChildren(false)]
    public partial class InputFormControl : UserControl
    {
        public string LabelText { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<div><label>{0}</label>", HttpUtility.HtmlEncode(LabelText));
            RenderChildren(writer);
            writer.Write("</div>");
        }
    }

    /// <summary>A menu item: a link with image, text and description.</summary>
    public partial class MenuItemTemplate : Control
    {
        public MenuItemTemplate() { }
        public MenuItemTemplate(string text) { Text = text; }

        public string Text { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public int Sequence { get; set; }
        public string ClientOnClickNavigateUrl { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<li><a href=\"{0}\" title=\"{1}\"><img src=\"{2}\" alt=\"\" />{3}</a></li>", HttpUtility.HtmlAttributeEncode(ClientOnClickNavigateUrl),
                HttpUtility.HtmlAttributeEncode(Description), HttpUtility.HtmlAttributeEncode(ImageUrl), HttpUtility.HtmlEncode(Text));
        }
    }

    /// <summary>A submenu: its text, then its items.</summary>
    public partial class SubMenuTemplate : Control
    {
        public string Text { get; set; }
        public string Description { get; set; }
        public string ImageUrl { get; set; }
        public int MenuGroupId { get; set; }
        public int Sequence { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<li title=\"{0}\"><img src=\"{1}\" alt=\"\" />{2}<ul>", HttpUtility.HtmlAttributeEncode(Description),
                HttpUtility.HtmlAttributeEncode(ImageUrl), HttpUtility.HtmlEncode(Text));
            RenderChildren(writer);
            writer.Write("</ul></li>");
        }
    }
}

namespace Microsoft.SharePoint.WebPartPages
{
    /// <summary>Base of SharePoint's web part pages (the solution's files name this namespace).</summary>
    public partial class WebPartPage : Page { }
}
