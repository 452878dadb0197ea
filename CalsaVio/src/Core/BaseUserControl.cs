/*
 * User control counterpart of BaseApplicationPage with the same helpers. A derived control fills
 * ctrl, then Translate resolves "$Resources:" text on those controls through Localization, and
 * oneTranslate resolves one string in the current web's language.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;

namespace CalsaVio.Core
{
    public class BaseUserControl : UserControl
    {

        protected List<Control> ctrl = new List<Control>();
        protected void Page_Load(object sender, EventArgs e)
        {
        }



        public string getPath()
        {
            return HttpContext.Current.Server.MapPath("~/");
        }
        public string getURL()
        {
            return HttpContext.Current.Request.Url.ToString();
        }
        protected void Translate(string defaultResourceFile)
        {
            Localization l = new Localization();
            l.Translate(ctrl, defaultResourceFile);
          
        }
        /// <summary>
        /// The language comes from SPContext.Current.Web, or 1033 when that is null. A string
        /// without a resource prefix comes back as given.
        /// </summary>
        protected string oneTranslate(string source, string defaultResourceFile)
        {
            Localization l = new Localization();
            return l.Trans(source, defaultResourceFile);
           
        }
    }
}
