/*
 * Base user control for the field editors. It provides licence and trial checks against the
 * current request URL, a localized trial or expiry message, and small value helpers.
 */
using System;
using System.Web;
using Microsoft.SharePoint;
using CalsaVio.Core;

namespace TalleNo.CONTROLTEMPLATES.TalleNo
{
    public class baseFieldEditor : System.Web.UI.UserControl
    {
        /// <summary>
        /// Holds the trial day count from the last ExpiredMsg call on an unlicensed URL, and stays
        /// 0 until then.
        /// </summary>
        protected int days = 0;
        protected bool VisibleLicense()
        {
            Global myGlobal = new Global();
            return myGlobal.IsLicencedByUrl(HttpContext.Current.Request.Url.ToString(), 4);
        }

        protected void Page_Load(object sender, EventArgs e) { }

        public string getURL() {
            return HttpContext.Current.Request.Url.ToString();
        }
        protected string exMsg = "";
        /// <summary>
        /// Returns an empty string when the URL is licensed. Otherwise it returns a localized
        /// message in the web's language, falling back to LCID 1033 without a web. When CheckTrial
        /// returns more than 0, the day count is formatted into the DaysOfTrial text, and otherwise
        /// the ExpiredMsg text is used.
        /// </summary>
        protected string ExpiredMsg()
        {
            string value = "";
            Global myGlobal = new Global();
            bool IsLicensed = myGlobal.IsLicencedByUrl(getURL(), 4, false);
            if (!IsLicensed)
            {
                uint lcid = SPContext.Current.Web != null ? SPContext.Current.Web.Language : 1033;
                days = myGlobal.CheckTrial();
                if (days > 0)
                    value = String.Format(new Localization().Trans("$resources:DaysOfTrial", "WELTERA.ControlMsg", lcid), days);
                else
                    value = new Localization().Trans("$resources:ExpiredMsg", "WELTERA.ControlMsg", lcid);
            }
            return value;
        }
        /// <summary>
        /// Any non-null value whose text is non-empty counts, so 0 and false are values.
        /// </summary>
        protected bool HasValue(Object val) {
            bool value = false;
            if (val != null && val.ToString().Length > 0)
                value = true;
            return value;
        }
        /// <summary>
        /// Doubles outside the decimal range, NaN and infinities give 0.
        /// </summary>
        protected decimal DoubleToDecimal(double value)
        {
            decimal d = 0;
            try
            {
                d = Convert.ToDecimal(value);
            }
            catch
            {
                d = 0;
            }
            return d;
        }
        protected String nullToEmpty(String value) {
            if (value == null)
            {
                return "";
            }
            return value;
        }
    }
}
