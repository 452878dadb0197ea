// Stand-in for SharePoint Server's rendering templates: RenderingTemplate controls (an ID and its
// Template) declared in the control templates that the site serves at /_controltemplates/15/*.ascx,
// and SPControlTemplateManager finding a template by that ID in them, as a template-based control
// (a field control) resolves its TemplateName or DefaultTemplateName.
using System;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    /// <summary>A template named by its ID, declared in a control template file.</summary>
    [ParseChildren(true), PersistChildren(false)]
    public partial class RenderingTemplate : Control
    {
        [PersistenceMode(PersistenceMode.InnerProperty), TemplateContainer(typeof(TemplateContainer))]
        public ITemplate Template { get; set; }
    }

    public static partial class SPControlTemplateManager
    {
        const string Folder = "~/_controltemplates/15/";

        /// <summary>The template of the RenderingTemplate with that ID in the control template files (in name order), or null.</summary>
        public static ITemplate GetTemplateByName(string name)
        {
            TemplateControl loader = HttpContext.Current == null ? null : HttpContext.Current.Handler as TemplateControl;
            string folder = loader == null || string.IsNullOrEmpty(name) ? null : HttpContext.Current.Server.MapPath(Folder);
            if (folder == null || !Directory.Exists(folder))
                return null;
            foreach (string file in Directory.GetFiles(folder, "*.ascx").OrderBy(f => f, StringComparer.Ordinal))
            {
                RenderingTemplate found = Find(loader.LoadControl(Folder + Path.GetFileName(file)), name);
                if (found != null)
                    return found.Template;
            }
            return null;
        }

        static RenderingTemplate Find(Control control, string id)
        {
            RenderingTemplate template = control as RenderingTemplate;
            if (template != null && template.ID == id)
                return template;
            foreach (Control child in control.Controls)
            {
                template = Find(child, id);
                if (template != null)
                    return template;
            }
            return null;
        }
    }
}
