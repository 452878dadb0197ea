// Stand-in for DevExpress's ASP.NET editors: the shared settings enums and the client-side event
// handlers, given to the control's client object, which ASPxClient.js (loaded by the controls) makes.
using System.Linq;
using System.Web;
using System.Web.UI;

[assembly: WebResource("ASPxClient.js", "text/javascript")]

namespace DevExpress.Web.ASPxClasses
{
    public enum ErrorTextPosition { Right }

    public enum ScrollBarMode { Hidden, Visible }

    /// <summary>Client handlers, each a script text of the form "function(s, e) { ... }", called with the control's client object as s.</summary>
    public class ClientSideEvents
    {
        public string Click { get; set; }
        public string CheckedChanged { get; set; }
        public string GotFocus { get; set; }
        /// <summary>Runs once the page has loaded.</summary>
        public string Init { get; set; }

        /// <summary>Has the control's page load ASPxClient.js; called before the page renders.</summary>
        internal static void Register(Control control)
        {
            if (control.Page != null) control.Page.ClientScript.RegisterClientScriptResource(typeof(ClientSideEvents), "ASPxClient.js");
        }

        /// <summary>Writes the script that makes the client object of that kind over the element id, a global named name; settings is a script object or null.</summary>
        internal void RenderObject(HtmlTextWriter writer, string kind, string name, string id, string settings = "null")
        {
            string[] events = { "Click", "CheckedChanged", "GotFocus", "Init" }, handlers = { Click, CheckedChanged, GotFocus, Init };
            string set = string.Join(", ", Enumerable.Range(0, events.Length).Where(i => !string.IsNullOrEmpty(handlers[i])).Select(i => events[i] + ": " + handlers[i]));
            writer.Write("<script type=\"text/javascript\">ASPxClientControl.Create('" + kind + "', " + HttpUtility.JavaScriptStringEncode(name, true) + ", "
                + HttpUtility.JavaScriptStringEncode(id, true) + ", {" + set + "}, " + settings + ");</script>");
        }
    }
}
