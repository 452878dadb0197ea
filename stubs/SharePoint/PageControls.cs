// Stand-in for SharePoint Server's page controls: style sheet and script registration (written
// into the page's form), an encoded literal, the breadcrumb and its separator arrow, and the web
// of a layouts page.
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    public partial class LayoutsPageBase
    {
        /// <summary>The web of the request's context.</summary>
        public SPWeb Web { get { return SPContext.Current.Web; } }
    }

    /// <summary>A style sheet link on the page, written once per URL.</summary>
    public partial class CssRegistration : Control
    {
        public string Name { get; set; }

        /// <summary>Registers the style sheet on the current page (none outside a page request).</summary>
        public static void Register(string url) { Register(url, false); }

        /// <summary>after: the link goes after the page's controls instead of before them.</summary>
        public static void Register(string url, bool after)
        {
            Page page = HttpContext.Current == null ? null : HttpContext.Current.Handler as Page;
            if (page == null)
                return;
            string link = "<link rel=\"stylesheet\" type=\"text/css\" href=\"" + HttpUtility.HtmlAttributeEncode(url) + "\" />";
            if (after)
                page.ClientScript.RegisterStartupScript(typeof(CssRegistration), url, link, false);
            else
                page.ClientScript.RegisterClientScriptBlock(typeof(CssRegistration), url, link, false);
        }

        protected override void OnPreRender(System.EventArgs e)
        {
            base.OnPreRender(e);
            if (!string.IsNullOrEmpty(Name))
                Register(Name);
        }
    }

    public static partial class ScriptLink
    {
        /// <summary>Includes the script from /_layouts/15/ (a localizable one from its language folder).</summary>
        public static void RegisterOnDemand(Page page, string name, bool localizable)
        {
            SPWeb web = SPContext.Current == null ? null : SPContext.Current.Web;
            string folder = localizable ? "/_layouts/15/" + (web == null ? 1033 : web.Language) + "/" : "/_layouts/15/";
            page.ClientScript.RegisterClientScriptInclude(typeof(ScriptLink), name, folder + name);
        }
    }

    public partial class EncodedLiteral : Control
    {
        public string Text { get; set; }

        protected override void Render(HtmlTextWriter writer) { writer.WriteEncodedText(Text ?? ""); }
    }

    /// <summary>The arrow between the parts of a breadcrumb.</summary>
    public partial class ClusteredDirectionalSeparatorArrow : Control
    {
        protected override void Render(HtmlTextWriter writer) { writer.Write("<span class=\"ms-separator\">&gt;</span>"); }
    }

    /// <summary>The breadcrumb: a link to the current web, then the page's title.</summary>
    public partial class ListSiteMapPath : Control
    {
        protected override void Render(HtmlTextWriter writer)
        {
            SPWeb web = SPContext.Current == null ? null : SPContext.Current.Web;
            if (web != null)
                writer.Write("<a href=\"{0}\">{1}</a> <span class=\"ms-separator\">&gt;</span> ", HttpUtility.HtmlAttributeEncode(web.Url), HttpUtility.HtmlEncode(web.ServerRelativeUrl));
            writer.WriteEncodedText(Page == null ? "" : Page.Title ?? "");
        }
    }
}
