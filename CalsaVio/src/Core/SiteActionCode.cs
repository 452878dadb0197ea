/*
 * Builds a site actions submenu in CreateChildControls and then resolves its texts. Main holds six
 * items, each opening a page under /_layouts/CalsaVio, plus a nested More submenu with one item
 * whose text is literal.
 */
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using System.Net.Mail;

namespace CalsaVio.Core
{
    /// <summary>
    /// Builds the site actions submenu. Item texts are "$Resources:" keys, resolved against
    /// WELTERA.Menu once the tree is built.
    /// </summary>
    public class SiteActionCode : WebControl
    {
        protected override void CreateChildControls()
        {
            string defaultResourceFile = "WELTERA.Menu";
            Localization l = new Localization();
            SubMenuTemplate Main = new SubMenuTemplate();
            Main.Text = "$Resources: siteaction_CalsaVio";
            Main.Description = "$Resources: siteaction_CalsaVio_desk";
            Main.ImageUrl = "/_layouts/images/CalsaVio/apsettingsicon.png";
           
            // MenuGroupId and Sequence place this submenu among the other site actions entries.
            // Main's items are attached to Main.Controls, not to this control.
            Main.MenuGroupId = 90;
            Main.Sequence = 100;
            Controls.Add(Main);
         
            
            

            // The constructor argument is the item text. Each key here keeps a space after the
            // colon, and that space is passed to the lookup unchanged.
            MenuItemTemplate Update = new MenuItemTemplate("$Resources: siteaction_update");
            Update.Description = "$Resources: siteaction_update_desk";
            Update.ImageUrl = "/_layouts/images/CalsaVio/approductupdates.png";
            // Sequence orders the items inside Main: Update 95, Settings 96, Activation 97,
            // Notifications 98, License 99 and About 100.
            Update.Sequence = 95;
            Update.ClientOnClickNavigateUrl = "/_layouts/CalsaVio/Update.aspx";
            Main.Controls.Add(Update);
         

            MenuItemTemplate Settings = new MenuItemTemplate("$Resources: siteaction_settings");
            Settings.Description = "$Resources: siteaction_settings_desk";
            Settings.ImageUrl = "/_layouts/images/CalsaVio/apsettings.png";
            Settings.Sequence = 96;
            Settings.ClientOnClickNavigateUrl = "/_layouts/CalsaVio/PortalSettings.aspx";
            Main.Controls.Add(Settings);

            MenuItemTemplate Activation = new MenuItemTemplate("$Resources: siteaction_activation");
           
            Activation.Description = "$Resources: siteaction_activation_desk";
            Activation.ImageUrl = "/_layouts/images/CalsaVio/apactivation.png";
            Activation.Sequence = 97;
            Activation.ClientOnClickNavigateUrl = "/_layouts/CalsaVio/Activate.aspx";
            Main.Controls.Add(Activation);
            MenuItemTemplate Notifications = new MenuItemTemplate("$Resources: siteaction_notifications");
            Notifications.Description = "$Resources: siteaction_notifications_desk";
            Notifications.ImageUrl = "/_layouts/images/CalsaVio/apnotificationssettings.png";
            Notifications.Sequence = 98;
            Notifications.ClientOnClickNavigateUrl = "/_layouts/CalsaVio/Notifications.aspx";
            Main.Controls.Add(Notifications);

            MenuItemTemplate License = new MenuItemTemplate("$Resources: siteaction_license_agreement");
           
            License.Description = "$Resources: siteaction_license_agreement_desk";
            License.ImageUrl = "/_layouts/images/CalsaVio/aplicense.png";
            License.Sequence = 99;
            License.ClientOnClickNavigateUrl = "/_layouts/CalsaVio/LicenseAgreement.aspx";
            Main.Controls.Add(License);

            MenuItemTemplate About = new MenuItemTemplate("$Resources: siteaction_about");
            About.Description = "$Resources: siteaction_about_desk";
            About.ImageUrl = "/_layouts/images/CalsaVio/apabout.png";
            About.Sequence = 100;
            About.ClientOnClickNavigateUrl = "/_layouts/CalsaVio/About.aspx";
            Main.Controls.Add(About);

            // More is a submenu nested in Main, so it counts as one of Main's direct children.
            SubMenuTemplate More = new SubMenuTemplate();
            More.Text = "$Resources: siteaction_more";
            More.Description = "$Resources: siteaction_more_desk";
            More.ImageUrl = "/_layouts/images/CalsaVio/apsettingsicon.png";
            Main.Controls.Add(More);

            // This item's text and description are literal, not resource keys, and Translate does
            // not reach it because it sits two levels below Main.
            MenuItemTemplate SupportWeltera = new MenuItemTemplate("Ixdero");
            SupportWeltera.Description = "Жишээ ХХК";
            SupportWeltera.ImageUrl = "/_layouts/images/CalsaVio/apsettingsicon.png";
            SupportWeltera.Sequence = 100;
            SupportWeltera.ClientOnClickNavigateUrl = "http://vendor.example";
            More.Controls.Add(SupportWeltera);

         

            // Translate on a Control covers the control and its direct children only, so Main, its
            // six items and More are resolved. The loop makes the same call once for each of
            // Main's seven children. After the first pass, resolved texts no longer start with the
            // prefix and come back unchanged.
            for (int i = 0; i < Main.Controls.Count; i++)
                l.Translate(Main, defaultResourceFile);
            
        }

    }
}
