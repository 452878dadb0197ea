/*
 * Code-behind for a user control that shows an error: setMsg writes the given text into the lError
 * label, and Page_Load does nothing.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using CalsaVio.Core;

namespace TalleNo
{
    public class ErrorMessageControl : BaseUserControl
    {
        protected Panel pError;
        protected HtmlGenericControl pHeader;
        protected Label lError;

        protected void Page_Load(object sender, EventArgs e)
        {
        }

        public void setMsg(string msg)
        {
            // Label text is rendered as given, without HTML encoding.
            lError.Text = msg;
        }
    }
}
