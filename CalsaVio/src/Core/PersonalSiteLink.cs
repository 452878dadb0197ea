/*
 * User control whose content is supplied as a template in markup.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
namespace CalsaVio.Core
{
    public class PersonalSiteLink:  System.Web.UI.UserControl
     {
         private ITemplate _Template = null;
         /// <summary>
         /// These attributes let the template be written as an inner element of the control's tag
         /// and instantiated once, with TemplateControl as its container type. The class itself
         /// only stores it.
         /// </summary>
         [TemplateContainer(typeof(TemplateControl))]
         [PersistenceMode(PersistenceMode.InnerProperty)]
         [TemplateInstance(TemplateInstance.Single)]
         public ITemplate Template
         {
             set
             {
                 _Template = value;
             }
             get
             {
                 return _Template;
             }
         }
         public void Page_Load(object sender, EventArgs e)
         {
         }
    }
}
