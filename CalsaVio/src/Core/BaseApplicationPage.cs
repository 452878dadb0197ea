/*
 * Base page for layouts pages that resolves "$Resources:" text through Localization. A derived
 * page fills ctrl with the controls to translate, then calls Translate. oneTranslate resolves a
 * single string in the current web's language. getPath and getURL read the current HTTP request.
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
      public class BaseApplicationPage : LayoutsPageBase
    {
          protected Global gl = new Global();

        public string Lcid = "1033";
        protected List<Control> ctrl = new List<Control>();
        protected override void OnPreInit(EventArgs e)
        {
            base.OnPreInit(e);
          
        }
  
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
        /// <summary>
        /// Visits only the controls placed in ctrl, one by one, without descending into their
        /// children; an empty list does nothing.
        /// </summary>
        protected void Translate(string defaultResourceFile)
        {
            Localization l = new Localization();
            l.Translate(ctrl, defaultResourceFile);
           
        }
        protected string oneTranslate(string source, string defaultResourceFile)
        {
            Localization l = new Localization();
            return l.Trans(source, defaultResourceFile);
           
        }
        /// <summary>
        /// Walks the whole tree depth first, adding a parent before its descendants. A control is
        /// added only when its type is a strict subclass of T, so a control whose type is exactly T
        /// is skipped, though its children are still searched.
        /// </summary>
        private List<T> FindControls<T>(Control rootControl)
                    where T : Control
        {
            List<T> result = new List<T>();
            if (rootControl.HasControls())
            {
                foreach (Control childControl in rootControl.Controls)
                {
                    if (childControl.GetType().IsSubclassOf(typeof(T)))
                    {
                        result.Add((T)childControl);
                    }
                    result.AddRange(FindControls<T>(childControl));
                }
            }
            return result;
        }
    }
}
