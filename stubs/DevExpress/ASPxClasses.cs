// Stand-in for DevExpress's ASP.NET editors: the shared settings enums and the client-side event
// handlers, which are written into the rendered HTML as DOM handlers (the element is passed as s).
using System.Web.UI;

namespace DevExpress.Web.ASPxClasses
{
    public enum ErrorTextPosition { Right }

    public enum ScrollBarMode { Hidden, Visible }

    /// <summary>Client handlers, each a script text of the form "function(s, e) { ... }".</summary>
    public class ClientSideEvents
    {
        public string Click { get; set; }
        public string CheckedChanged { get; set; }
        public string GotFocus { get; set; }
        public string Init { get; set; }

        internal void AddAttributes(HtmlTextWriter writer)
        {
            Add(writer, "onclick", Click);
            Add(writer, "onchange", CheckedChanged);
            Add(writer, "onfocus", GotFocus);
        }

        /// <summary>Init runs once the element is on the page.</summary>
        internal void RenderInit(HtmlTextWriter writer, string clientId)
        {
            if (string.IsNullOrEmpty(Init)) return;
            writer.Write("<script type=\"text/javascript\">(" + Init + ")(document.getElementById('" + clientId + "'), {});</script>");
        }

        private static void Add(HtmlTextWriter writer, string name, string handler) { if (!string.IsNullOrEmpty(handler)) writer.AddAttribute(name, "(" + handler + ")(this, event)"); }
    }
}
