/*
 * Drives the site through a Site client that fetches and posts pages and reads form inputs by
 * control name. The tests check the activation page's hardware ID and code refusal, the home
 * page's translated menu and trial message, and the custom error page.
 */
using System.Collections.Generic;
using CalsaVio.Core;
using Xunit;

namespace Tests
{
    /// <summary>The activation page, the home page and the error page, over HTTP.</summary>
    public class SiteTests
    {
        // The seed's site collection, root web and farm IDs, last six bytes.
        const string SiteId = "1719853E39D4", WebId = "E08A83FA51C5", FarmId = "8D1358391242";

        [Fact]
        public void ActivatePageShowsHardwareIdAndRefusesWrongCodes()
        {
            var site = new Site();
            string html = site.Get("_layouts/CalsaVio/Activate.aspx");
            // With no licence type in the URL, the hardware ID is the site collection ID followed
            // by the farm ID.
            Assert.Equal(SiteId + FarmId, site.InputValue("HardwareIdLiteral"));
            Assert.Contains("The product is not activated.", html);
            Assert.Contains("ActivationCodeTextBox", html);

            foreach (string code in new[] { "ABCDE-FGHIJ-KLMNO-PQRST-UVW", "" })
            {
                // The page is fetched again before each post, so the control names from InputName
                // come from a freshly loaded form.
                site.Get("_layouts/CalsaVio/Activate.aspx");
                html = site.Post(new Dictionary<string, string> { { site.InputName("ActivationCodeTextBox"), code }, { site.InputName("SimpleActivateButton"), "Activate" } });
                Assert.Contains("The activation code is not valid.", html);
                Assert.DoesNotContain("The product is activated", html);
                Assert.Equal("", site.InputValue("ActivationCodeTextBox"));
            }
        }

        /// <summary>
        /// The licence type changes only the first half of the hardware ID: farm gives the farm ID
        /// twice, and site gives the root web ID followed by the farm ID.
        /// </summary>
        [Theory]
        [InlineData("farm", FarmId + FarmId)]
        [InlineData("site", WebId + FarmId)]
        public void ActivatePageOpensForEachLicenceType(string type, string hardwareId)
        {
            var site = new Site();
            site.Get("_layouts/CalsaVio/Activate.aspx?licensetype=" + type);
            Assert.Equal(hardwareId, site.InputValue("HardwareIdLiteral"));
        }

        [Fact]
        public void HomePageShowsTranslatedMenuAndTrialDaysLeft()
        {
            string html = new Site().Get("default.aspx");
            Assert.Contains(">Activation</a>", html);
            Assert.Contains("href=\"/_layouts/CalsaVio/Activate.aspx\"", html);
            Assert.Contains(">More<", html);
            Assert.Contains(">Ixdero</a>", html);
            Assert.DoesNotContain("$Resources", html);
            int days = new Global().CheckTrial();
            // The expected message follows the count CheckTrial returns here: 12 expects "12 days
            // of the trial are left.", and zero or less expects the expiry message.
            Assert.Contains(days > 0 ? days + " days of the trial are left." : "The trial has expired.", html);
        }

        [Fact]
        public void RequestErrorShowsCustomErrorPage()
        {
            Assert.Contains("Sorry, something went wrong", new Site().Get("_layouts/CalsaVio/Missing.aspx"));
        }
    }
}
