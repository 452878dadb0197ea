/*
 * Code-behind for a user control that shows a success message: setMsg puts the given text into the
 * lMessage label, and Page_Load does nothing.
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
    public class SuccessMessageControl : BaseUserControl
    {
        protected Panel pSuccess;
        protected HtmlGenericControl pHeader;
        protected Label lMessage;

        public void Page_Load(object sender, EventArgs e)
        {
        }

        public void setMsg(string msg)
        {
            // Label text is rendered as given, without HTML encoding.
            lMessage.Text = msg;
        }
    }
}
