/*
 * Tests for CalsaVio.Core. Localization turns $Resources tokens into the product's resx texts for
 * LCID 1033, both as single strings and on whole controls. Global checks licences per site URL and
 * counts down a trial. Config derives the registry IDs that licences are stored under. Licence and
 * trial data go to the registry under RegPath, and each test restores or deletes what it writes
 * there. Sites are registered on SPFarm.Local with fresh GUIDs, so their licence subkeys start
 * empty.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using CalsaVio.Core;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using Weltera.Activation;
using Xunit;

namespace Tests
{
    // The hive's Resources folder is the build's (the product's resx files are copied beside it).
    public class CalsaVioTests
    {
        /// <summary>
        /// Registry path that holds the trialstart value and one subkey per licence scope ID.
        /// </summary>
        private const string RegPath = "software\\Weltera";

        // A site collection of its own on the stand-in farm; returns a page URL of it.
        private static string NewSite()
        {
            // Random site and web GUIDs give each call IDs of its own; the returned URL is a
            // layouts page inside the new site.
            string url = "http://calsavio.test/sites/" + Guid.NewGuid().ToString("N");
            SPFarm.Local.AddSite(url, Guid.NewGuid(), Guid.NewGuid());
            return url + "/_layouts/CalsaVio/Activate.aspx";
        }

        [Fact]
        public void TransGivesTheMenuResxText()
        {
            var l = new Localization();
            Assert.Equal("About", l.Trans("$Resources:siteaction_about", "WELTERA.Menu", 1033));
            Assert.Equal("About Weltera", l.Trans("$Resources:WELTERA.Menu,about", 1033u));
            Assert.Equal("About", l.Trans("$resources:siteaction_about", "WELTERA.Menu", 1033));
        }

        [Fact]
        public void TransLeavesPlainTextAndMissingKeysUnchanged()
        {
            var l = new Localization();
            // Text without the prefix, and a key absent from the resx, come back unchanged rather
            // than throwing.
            Assert.Equal("Ixdero", l.Trans("Ixdero", "WELTERA.Menu", 1033));
            Assert.Equal("$Resources:no_such_key", l.Trans("$Resources:no_such_key", "WELTERA.Menu", 1033));
        }

        [Fact]
        public void TranslateSetsTheTextsOfControls()
        {
            // Translate runs with a current request for a registered site's page; the finally
            // block clears HttpContext.Current so no later test inherits it.
            HttpContext.Current = new HttpContext(new HttpRequest("", NewSite(), ""), new HttpResponse(TextWriter.Null));
            try
            {
                var literal = new Literal { Text = "$Resources:siteaction_about" };
                // A space after the colon is tolerated, and a MenuItemTemplate gets both Text and
                // Description translated.
                var button = new Button { Text = "$Resources: siteaction_more" };
                var item = new MenuItemTemplate("$Resources: siteaction_update") { Description = "$Resources: siteaction_update_desk" };
                new Localization().Translate(new List<Control> { literal, button, item }, "WELTERA.Menu");
                Assert.Equal("About", literal.Text);
                Assert.Equal("More", button.Text);
                Assert.Equal("Product updates", item.Text);
                Assert.Equal("Check for new versions of the product", item.Description);
            }
            finally
            {
                HttpContext.Current = null;
            }
        }

        [Fact]
        public void NoLicenceForUnlicensedSiteOrWrongKey()
        {
            string url = NewSite();
            var gl = new Global();
            Assert.False(gl.IsLicencedByUrl(url, 4, false));

            // A made-up key is refused under each scope, whichever ID or the MAC it is tried against.
            foreach (Config.LicenseType type in new[] { Config.LicenseType.SiteCollectionLicense, Config.LicenseType.FarmLicense, Config.LicenseType.SiteLicense })
            {
                // GetID names the registry subkey for this scope. The test checks that the key
                // lands under the baseConfig.license value name, then deletes the subkey in
                // finally so one scope's key can't license the next iteration.
                string id = Config.GetID(url, type);
                Config.WriteLicense(url, type, baseConfig.license, "ABCDE-FGHIJ-KLMNO-PQRST-UVW");
                try
                {
                    Assert.Equal("ABCDE-FGHIJ-KLMNO-PQRST-UVW", new RegEdit().Read(RegPath + "\\" + id, baseConfig.license, true));
                    Assert.False(gl.IsLicencedByUrl(url, 4, false));
                }
                finally
                {
                    new RegEdit().DeleteSubKey(RegPath + "\\" + id, true);
                }
            }
        }

        [Fact]
        public void CheckTrialCountsDownFromTheFirstUse()
        {
            var reg = new RegEdit();
            // The machine's own trialstart is kept so the finally block can put it back, or delete
            // it if there was none.
            object saved = reg.Read(RegPath, "trialstart", true);
            try
            {
                reg.DeleteValue(RegPath, "trialstart", true);
                // With no trialstart, CheckTrial records today as yyyy-MM-dd and returns
                // TrialDays; a start ten days back gives TrialDays - 10, and one TrialDays + 1
                // days back gives zero or less.
                Assert.Equal(Global.TrialDays, new Global().CheckTrial());
                Assert.Equal(DateTime.Today.ToString("yyyy-MM-dd"), reg.Read(RegPath, "trialstart", true));

                reg.Write(RegPath, "trialstart", DateTime.Today.AddDays(-10).ToString("yyyy-MM-dd"), true);
                Assert.Equal(Global.TrialDays - 10, new Global().CheckTrial());

                reg.Write(RegPath, "trialstart", DateTime.Today.AddDays(-Global.TrialDays - 1).ToString("yyyy-MM-dd"), true);
                Assert.True(new Global().CheckTrial() <= 0);
            }
            finally
            {
                if (saved == null)
                    reg.DeleteValue(RegPath, "trialstart", true);
                else
                    reg.Write(RegPath, "trialstart", saved, true);
            }
        }

        [Fact]
        public void GetIDGivesEachScopeAsSixBytes()
        {
            // Fixed GUIDs make each ID predictable: it is the GUID's last six bytes as dashed
            // uppercase hex. The site collection ID comes from AddSite's second argument
            // (…0a1b2c3d4e5f gives 0A-1B-2C-3D-4E-5F), the farm ID from SPFarm.Local.Id and the
            // site ID from the third argument. The licensetype query in the URL doesn't override
            // the type argument.
            SPFarm.Local.Id = new Guid("6f1d2a3b-0c4d-4e5f-8a9b-a0b0c0d0e0f0");
            SPFarm.Local.AddSite("http://ids.calsavio.test/sites/ids", new Guid("5a1e0c2d-7b3f-4e21-9c4d-0a1b2c3d4e5f"), new Guid("9e8d7c6b-5a49-4382-a1b2-112233445566"));
            string url = "http://ids.calsavio.test/sites/ids/_layouts/CalsaVio/Activate.aspx?licensetype=site";
            Assert.Equal("0A-1B-2C-3D-4E-5F", Config.GetID(url, Config.LicenseType.SiteCollectionLicense));
            Assert.Equal("A0-B0-C0-D0-E0-F0", Config.GetID(url, Config.LicenseType.FarmLicense));
            Assert.Equal("11-22-33-44-55-66", Config.GetID(url, Config.LicenseType.SiteLicense));
        }
    }
}
