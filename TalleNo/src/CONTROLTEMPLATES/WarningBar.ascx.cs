/*
 * Code-behind for a warning bar: IsOkMessage returns an empty string for a licensed URL, or the
 * localized WarningBar text with a trial-days or expired message inserted.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using System.Resources;
using CalsaVio.Core;

namespace TalleNo.CONTROLTEMPLATES {
    public partial class WarningBar : BaseUserControl
    {
        

        public void Page_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Makes the same choice as ExpiredMsg in the field editor base, then wraps it: with 3
        /// trial days, the DaysOfTrial text formatted with 3 fills the WarningBar resource's
        /// placeholder.
        /// </summary>
        public String IsOkMessage() {
            String value = "";
            Global myGlobal = new Global();
            bool IsLicensed = myGlobal.IsLicencedByUrl(base.getURL(), 4, false);
            if (!IsLicensed)
            {
                // Without a current web, messages fall back to LCID 1033.
                uint lcid = SPContext.Current.Web != null ? SPContext.Current.Web.Language : 1033;
                int days = myGlobal.CheckTrial();
                String DaysMsg="";
                if (days > 0)
                    DaysMsg = String.Format(new Localization().Trans("$resources:DaysOfTrial", "WELTERA.ControlMsg", lcid), days);
                else
                    DaysMsg = new Localization().Trans("$resources:ExpiredMsg", "WELTERA.ControlMsg", lcid);
                value = String.Format(new Localization().Trans("$resources:WarningBar", "WELTERA.ControlMsg", lcid), DaysMsg);
            }
            return value;
        }
    }
}
