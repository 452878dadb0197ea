/*
 * Runs a license activation page. Each load picks the license type from the query string, asks
 * Global whether the current URL is licensed for ProID, shows a combined ID for requesting a code
 * and sets the success or error message. The activate button tries the entered code against
 * several IDs and stores it on the first match. ASP.NET raises that click after Page_Load, so its
 * result overrides the messages set here.
 */
using System;
using System.Web.UI;
using System.Web.UI.WebControls;
using Weltera.Activation;
using CalsaVio.Core;
using Microsoft.SharePoint.Utilities;
using System.Web;

namespace TalleNo
{
    public partial class Activate : BaseApplicationPage
    {
        /// <summary>
        /// Chosen in Page_Load from the licensetype query value. The click handler writes an
        /// accepted code under this type.
        /// </summary>
        protected Config.LicenseType ltype = Config.LicenseType.SiteCollectionLicense;
        private static readonly int ProID = 4;

        protected void Page_Load(object sender, EventArgs e)
        {
            ctrl.Add(Literal1);
            ctrl.Add(Literal2);
            ctrl.Add(Literal4);
            ctrl.Add(Literal5);
            ctrl.Add(SimpleActivateButton);
            ctrl.Add(InputFormSection1);
            ctrl.Add(ActivationCodeSection);
            ctrl.Add(BuyNowButton);

            Translate("WELTERA.ControlMsg");
            try
            {
                // A missing licensetype makes ToLower throw, and the empty catch then keeps the
                // site-collection default. Any value other than farm or site also keeps that
                // default.
                string type = Request.QueryString["licensetype"];
                if (type.ToLower() == "farm") ltype = Config.LicenseType.FarmLicense;
                else if (type.ToLower() == "site") ltype = Config.LicenseType.SiteLicense;
                else ltype = Config.LicenseType.SiteCollectionLicense;
            }
            catch { }

            bool isLicensed = new Global().IsLicencedByUrl(getURL(), ProID, false);
            //获取站点激活码
            string siteID = Config.GetFullID(getURL(), ltype) + Config.GetFullID(getURL(), Config.LicenseType.FarmLicense);
            HardwareIdLiteral.Text = siteID.Replace("-", "");

            uint lcid = this.Web != null ? this.Web.Language : 1033;

            if (simpleSuccess is SuccessMessageControl)
                (simpleSuccess as SuccessMessageControl).setMsg(new Localization().Trans("$resources:Activate_Success", "WELTERA.ControlMsg", lcid));

            if (simpleError is ErrorMessageControl)
                (simpleError as ErrorMessageControl).setMsg(new Localization().Trans("$resources:Activate_Error", "WELTERA.ControlMsg", lcid));

            simpleSuccess.Visible = false;
            simpleError.Visible = false;

            // On postback this runs before the click handler, so isLicensed still reflects the
            // state before the new code. A rejected code therefore leaves the error message shown,
            // and an accepted one is switched to success in SimpleActivateButton_Click.
            if (IsPostBack)
            {
                if (isLicensed)
                {
                    (simpleSuccess as SuccessMessageControl).setMsg(new Localization().Trans("$resources:Activate_already", "WELTERA.ControlMsg", lcid));
                    simpleSuccess.Visible = true;
                    simpleError.Visible = false;
                }
                else
                {
                    simpleSuccess.Visible = false;
                    simpleError.Visible = true;
                }
            }
            else
            {
                if (isLicensed)//已激活
                {
                    simpleSuccess.Visible = true;
                    simpleError.Visible = false;
                    (simpleSuccess as SuccessMessageControl).setMsg(new Localization().Trans("$resources:Activate_already", "WELTERA.ControlMsg", lcid));
                    ActivationCodeTextBox.Text = "***************************";

                    BuyNowButton.Visible = false;
                }
                else
                {
                    // simpleSuccess was hidden just above, so every unlicensed first load shows
                    // the not-activated message.
                    if(!simpleSuccess.Visible)
                    {
                        simpleError.Visible = true;
                        (simpleError as ErrorMessageControl).setMsg(new Localization().Trans("$resources:Not_Activate", "WELTERA.ControlMsg", lcid));
                    }
                }
            }
        }

        protected override void OnInitComplete(EventArgs e)
        {
            base.OnInitComplete(e);
            // Attached on every request so the button's postback click can be raised on this page.
            SimpleActivateButton.Click += new EventHandler(SimpleActivateButton_Click);
        }


        public void SimpleActivateButton_Click(Object sender, EventArgs e)
        {
            string licence = ActivationCodeTextBox.Text.Trim();
            if (!string.IsNullOrEmpty(ActivationCodeTextBox.Text))
            {
                    Weltera.Activation.Activate a = (Weltera.Activation.Activate)gl;
                    // Codes are tried against the site-collection ID, then the farm ID, then the
                    // site ID, then the MAC address. The first one that EnterLicence accepts stops
                    // the chain.
                    bool iscorret=a.EnterLicence(licence, Config.GetID(getURL(), Config.LicenseType.SiteCollectionLicense), ProID);
                    if (!iscorret)
                    {
                        iscorret = a.EnterLicence(licence, Config.GetID(getURL(), Config.LicenseType.FarmLicense), ProID);
                    }
                    if (!iscorret)
                    {
                        iscorret = a.EnterLicence(licence, Config.GetID(getURL(), Config.LicenseType.SiteLicense), ProID);
                    }
                    if (!iscorret)
                    {
                        iscorret = a.EnterLicence(licence, a.GetMACAddress(), ProID);
                    }
                    if (iscorret)
                    {

                        // Stored under ltype from the query string, whichever of the four IDs
                        // accepted the code.
                        Config.WriteLicense(getURL(), ltype, "licensekey", licence);
                        simpleSuccess.Visible = true;
                        simpleError.Visible = false;

                        BuyNowButton.Visible = false;
                }
            }
            // Cleared after every attempt, accepted or not, so the code is not echoed back to the
            // browser.
            ActivationCodeTextBox.Text = "";
        }

    }
}
