/*
 * Exercises the library's SharePoint calls one xUnit fact at a time, each against a fresh root
 * site collection from NewSite, so no test sees another's lists, navigation, users or alerts.
 * NewSite adds generic lists by title. AddItem sets fields from alternating name and value
 * arguments, then saves the item. WithTempFolder points an environment variable at a new temporary
 * folder for a call that writes files. Each test makes one library call, then reads the resulting
 * state back through the object model or the file system.
 */
using System;
using System.IO;
using System.Linq;
using CalsaVio.Core;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.MobileMessage;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;
using Xunit;

namespace Tests
{
    // The CalsaVio library calls, each on a root site collection of its own on the stand-in farm.
    public class LibraryCallsTests
    {
        /// <summary>
        /// The host name is built from a new GUID in "N" form (32 hex digits, no hyphens), so every
        /// call adds a site at a different URL; the two other GUIDs are passed to AddSite as they
        /// are.
        /// </summary>
        private static SPSite NewSite(params string[] lists)
        {
            SPSite site = SPFarm.Local.AddSite("http://" + Guid.NewGuid().ToString("N") + ".calls.test/", Guid.NewGuid(), Guid.NewGuid());
            // Each title becomes a generic list on the root web with an empty description; with no
            // titles, no lists are added.
            foreach (string title in lists)
                site.RootWeb.Lists.Add(title, "", SPListTemplateType.GenericList);
            return site;
        }

        /// <summary>
        /// nameValues alternates field name and value, e.g. ("Title", "Order 1", "Country",
        /// "1;#Mongolia") sets two fields; an odd count makes nameValues[i + 1] throw on the last
        /// name, and a name that is not a string fails the cast.
        /// </summary>
        private static SPListItem AddItem(SPList list, params object[] nameValues)
        {
            SPListItem item = list.Items.Add();
            for (int i = 0; i < nameValues.Length; i += 2)
                item[(string)nameValues[i]] = nameValues[i + 1];
            // Update runs once, after every field is set, so the item is saved with all of them.
            item.Update();
            return item;
        }

        // Runs the action with the environment variable set to a new temporary folder; returns the folder.
        private static string WithTempFolder(string variable, Action action)
        {
            // Only the path is computed; the folder is not created here, so whatever the action
            // runs must create it before writing.
            string folder = Path.Combine(Path.GetTempPath(), "calls-" + Guid.NewGuid().ToString("N"));
            string saved = Environment.GetEnvironmentVariable(variable);
            Environment.SetEnvironmentVariable(variable, folder);
            // The finally block restores the earlier value, including null when the variable was
            // unset, so a throwing action does not leave later tests pointed at this folder.
            try { action(); }
            finally { Environment.SetEnvironmentVariable(variable, saved); }
            // The folder is returned only when the action did not throw, and it is not deleted, so
            // the caller can read what was written.
            return folder;
        }

        [Fact]
        public void CreateCTAddsEachHeadingOnceAboutCompanyFirstAndDeleteCTRemovesIt()
        {
            SPSite site = NewSite();
            var menu = new NavigationMenu(site);
            MenuItem[] tools = { new MenuItem("$Resources:siteaction_CalsaVio", "/calsavio"), new MenuItem("$Resources:siteaction_settings", "/_layouts/CalsaVio/Settings.aspx") };
            // The tools pair is added, then an about_company item, then the tools pair again; the
            // expected order puts "/about" before "/calsavio" with one node per URL, so
            // about_company must go first and a heading already present must not be added twice.
            menu.CreateCT(tools);
            menu.CreateCT(new[] { new MenuItem("about_company", "/about") });
            menu.CreateCT(tools);

            var quickLaunch = site.RootWeb.Navigation.QuickLaunch;
            Assert.Equal(new[] { "/about", "/calsavio" }, quickLaunch.Select(n => n.Url));
            // The title comes back resolved from the $Resources: key rather than as the key text.
            Assert.Equal("CalsaVio", quickLaunch[1].Title);
            Assert.Equal("Heading", quickLaunch[1].Properties["NodeType"]);
            // Only the second MenuItem becomes a child of the heading, and only once despite the
            // repeated call.
            var child = Assert.Single(quickLaunch[1].Children);
            Assert.Equal("Portal settings", child.Title);
            // Under the root web ("/") a child's URL is not made protocol-relative ("//_layouts/...").
            Assert.Equal("/_layouts/CalsaVio/Settings.aspx", child.Url);

            // deleteCT takes the node URL; removing "/about" leaves the heading in place.
            menu.deleteCT("/about");
            Assert.Equal(new[] { "/calsavio" }, quickLaunch.Select(n => n.Url));
        }

        [Fact]
        public void DoChangeSetsTheNumberedMasterOrFallsBackToZero()
        {
            SPWeb root = NewSite().RootWeb;
            // DoChange accepts a page URL under the web as well as the web URL, and it sets
            // MasterUrl and CustomMasterUrl together.
            SetTheme.DoChange(root.Url + "/default.aspx", 3);
            Assert.Equal("/_catalogs/masterpage/WELTERA3v15.master", root.MasterUrl);
            Assert.Equal("/_catalogs/masterpage/WELTERA3v15.master", root.CustomMasterUrl);
            // Number 12 gives the master numbered 0 instead of 12, the fallback the test name
            // describes.
            SetTheme.DoChange(root.Url, 12);
            Assert.Equal("/_catalogs/masterpage/WELTERA0v15.master", root.MasterUrl);
            Assert.Equal("/_catalogs/masterpage/WELTERA0v15.master", root.CustomMasterUrl);
        }

        [Fact]
        public void DoCopyCopiesTheWelteraResxIntoAppGlobalResources()
        {
            SPWebApplication app = NewSite().WebApplication;
            // SHAREPOINT_IISPATH is pointed at a fresh folder, and the test relies on that
            // variable deciding where DoCopy writes.
            string iis = WithTempFolder("SHAREPOINT_IISPATH", () => new ResourceCopy().DoCopy(app));
            string hive = SPUtility.GetVersionedGenericSetupPath("Resources", 15);
            // Keeps the test from passing vacuously: with no matching files in the hive, both
            // sides of the next assertion would be empty and equal.
            Assert.Contains("WELTERA.Menu.resx", Directory.GetFiles(hive).Select(Path.GetFileName));
            // Both listings are sorted by file name, so App_GlobalResources must hold exactly the
            // matching .resx files of the version 15 Resources folder, no more and no fewer.
            Assert.Equal(Directory.GetFiles(hive, "WELTERA.*.resx").Select(Path.GetFileName).OrderBy(f => f),
                Directory.GetFiles(Path.Combine(iis, "App_GlobalResources")).Select(Path.GetFileName).OrderBy(f => f));
        }

        [Fact]
        public void AddItemToNotificationListStoresBothForms()
        {
            SPWeb web = NewSite("NotifyList").RootWeb;
            SPUser user = web.EnsureUser("WELTERA\\bat");
            DateTime expires = DateTime.Today.AddDays(7);
            var wa = new WorkflowActivities();
            // The first call passes an SPFieldUserValueCollection and the second a raw "ID;#name"
            // string, so addItemToNotificationList must accept both user forms; the last argument
            // is the read status.
            wa.addItemToNotificationList(web, "New order", "Order 1", new SPFieldUserValueCollection(web, user.ID + ";#Bat"), "/o/1", "Orders", expires, "/o.png", false);
            wa.addItemToNotificationList(web, "Approved", "Order 1 ok", user.ID + ";#Bat", "/o/1", "Orders", expires, "", true);

            var items = web.Lists["NotifyList"].Items;
            // Fields are checked in the order the arguments were passed; expires is today plus
            // seven days, so the comparison is exact to the day.
            Assert.Equal(new object[] { "New order", "Order 1", "/o/1", "Orders", expires, "/o.png", false },
                new[] { "Title", "data", "link", "category", "expired", "image", "read_status" }.Select(f => items[0][f]));
            Assert.Equal("Approved", items[1]["Title"]);
            Assert.Equal(true, items[1]["read_status"]);
            // The string form must resolve back to the same SPUser instance that EnsureUser
            // returned.
            Assert.Same(user, ((SPFieldUserValueCollection)items[1]["user"]).Single().User);
        }

        [Fact]
        public void CreateTaskAddsAWorkflowTask()
        {
            SPWeb web = NewSite("Workflow Tasks").RootWeb;
            var users = new SPFieldUserValueCollection(web, web.EnsureUser("WELTERA\\bat").ID + ";#Bat");
            new WorkflowActivities().createTask(web, "Approve", users, DateTime.Today, DateTime.Today.AddDays(2), "Check it");
            SPListItem task = Assert.Single(web.Lists["Workflow Tasks"].Items);
            Assert.Equal("Approve", task["Title"]);
            // Assert.Same requires the collection that was passed in to be stored as AssignedTo;
            // the first date, today, is passed but not checked.
            Assert.Same(users, task["AssignedTo"]);
            Assert.Equal(DateTime.Today.AddDays(2), task["DueDate"]);
            Assert.Equal("Check it", task["Description"]);
        }

        [Fact]
        public void SendMailDropsAPlainTextEncodedMail()
        {
            SPWeb web = NewSite().RootWeb;
            // The pickup variable points at a fresh folder, so exactly one file there means
            // sendMail dropped exactly one message.
            string pickup = WithTempFolder("SHAREPOINT_MAILPICKUP", () => new WorkflowActivities().sendMail(web, "bat@weltera.example", "New order", "Order <1>"));
            string mail = File.ReadAllText(Assert.Single(Directory.GetFiles(pickup)));
            Assert.Contains("To: bat@weltera.example", mail);
            Assert.Contains("Subject: New order", mail);
            Assert.Contains("text/plain", mail);
            // The angle brackets come out as &lt; and &gt;, so the body is HTML-encoded although
            // the content type is text/plain.
            Assert.Contains("Order &lt;1&gt;", mail);
        }

        [Fact]
        public void SetAlertToListItemGivesTheUserAnSmsAlert()
        {
            SPWeb web = NewSite("Orders").RootWeb;
            SPListItem item = AddItem(web.Lists["Orders"], "Title", "Order 1");
            SPUser user = web.EnsureUser("WELTERA\\bat");
            new WorkflowActivities().setAlertToListItem(item, user, "Order changed");
            // Exactly one alert is expected because the user was just ensured on a new site; it
            // must be an item alert on that very item, sent by SMS only, for all event types.
            SPAlert alert = Assert.Single(user.Alerts);
            Assert.Same(item, alert.Item);
            Assert.Equal(SPAlertType.Item, alert.AlertType);
            Assert.Equal("Order changed", alert.Title);
            Assert.Equal(SPAlertDeliveryChannels.Sms, alert.DeliveryChannels);
            Assert.Equal(SPEventType.All, alert.EventType);
        }

        [Fact]
        public void SendMessageSendsTheChunksToEachRecipient()
        {
            SPSite site = NewSite();
            // sendMessage uses the web application's outbound SMS account, so one is set first.
            site.WebApplication.OutboundSmsServiceAccount = new SPMobileMessagingAccount(new Uri("https://sms.test/"), "sms");
            // An eight-digit random suffix makes the number unique, so Last(m =>
            // m.Contains(number)) finds this test's message even when SentMessages already holds
            // others.
            string number = "+976" + new Random().Next(10000000, 99999999);
            // The recipients are separated by "; ", and each must appear as its own Recipient
            // element in the one sent message.
            new WorkflowActivities().sendMessage(site, number + "; +97688112233", "Order 1 waits");
            string sent = SPMobileMessageWebService.SentMessages.Last(m => m.Contains(number));
            Assert.Contains("<Recipient>" + number + "</Recipient>", sent);
            Assert.Contains("<Recipient>+97688112233</Recipient>", sent);
            // The trailing space in the Text element is how a chunk comes out of SplitLongMessage.
            Assert.Contains("<Text>Order 1 waits </Text>", sent);
        }

        [Fact]
        public void SplitLongMessageKeepsEachChunkWithinTheLimit()
        {
            // The first chunk reaches 132 characters with the second word, before its space.
            string message = new string('a', 130) + " x " + string.Join(" ", Enumerable.Repeat("order", 40));
            // The message is 130 + 3 + 40 × 5 + 39 = 372 characters, so chunks of at most 132
            // characters need at least three.
            var chunks = WorkflowActivities.SplitLongMessage(message).Select(c => c.ToString()).ToList();
            Assert.True(chunks.Count > 2);
            Assert.All(chunks, c => Assert.True(c.Length <= 132, c.Length + " chars"));
            // Joining the chunks and trimming the end must give back the message, so no word is
            // dropped or moved; the only addition allowed is trailing whitespace, such as the
            // space kept after a chunk's last word.
            Assert.Equal(message, string.Concat(chunks).TrimEnd());
        }

        [Fact]
        public void AddFieldToListAddsStatusAndDueDateOnce()
        {
            SPSite site = NewSite("Orders");
            var wa = new WorkflowActivities();
            wa.addFieldToList(site.ID, "Orders");
            wa.addFieldToList(site.ID, "Orders");

            SPFieldCollection fields = site.RootWeb.Lists["Orders"].Fields;
            // Exactly two fields after two calls means the second call added nothing.
            Assert.Equal(2, fields.Count);
            var status = (SPFieldChoice)fields["Status"];
            Assert.Equal(new[] { "Pending", "Approved", "Rejected", "Completed" }, status.Choices.Cast<string>());
            Assert.Equal("Pending", status.DefaultValue);
            Assert.False(status.ShowInNewForm);
            var due = (SPFieldDateTime)fields["Due Date"];
            // "Due Date" is the display name, while StaticName must equal the library's constant.
            Assert.Equal(WorkflowConfig.fieldDueDate, due.StaticName);
            Assert.True(due.Required);
            Assert.Equal("=[Today]+1", due.DefaultFormula);
        }

        [Fact]
        public void GetUserInfoReadsTheUserInformationList()
        {
            SPWeb web = NewSite().RootWeb;
            SPUser user = web.EnsureUser("WELTERA\\bat");
            // The email is written straight into the user information list row, so getUserInfo has
            // to read that list to return it.
            web.SiteUserInfoList.GetItemById(user.ID)["EMail"] = "bat@weltera.example";
            Assert.Equal("bat@weltera.example", new WorkflowActivities().getUserInfo(web, new SPFieldUserValue(web, user.ID, "Bat"), "EMail"));
        }

        [Fact]
        public void GetWorkflowConfigurationFindsTheItemOfTheList()
        {
            SPWeb web = NewSite(WorkflowConfig.configurationList).RootWeb;
            SPList config = web.Lists[WorkflowConfig.configurationList];
            // Two configuration items exist, so getWorkflowConfiguration must match ListName
            // instead of returning the first item.
            AddItem(config, "ListName", "NotifyList");
            SPListItem orders = AddItem(config, "ListName", "Orders");
            Assert.Same(orders, new WorkflowActivities().getWorkflowConfiguration(web, "Orders"));
        }

        [Fact]
        public void WorkflowAssociationIsCreatedWithHiddenListsUpdatedAndRemoved()
        {
            SPSite site = NewSite("Orders");
            // The template has to exist on the root web before an association to it can be created
            // by name.
            site.RootWeb.WorkflowTemplates.Add(new SPWorkflowTemplate(Guid.NewGuid(), "Approval"));
            var wf = new WorkflowAssociation();
            wf.CreateWorkflowAssociation("Orders", "Approval", site.ID);

            var associations = site.RootWeb.Lists["Orders"].WorkflowAssociations;
            SPWorkflowAssociation a = Assert.Single(associations);
            Assert.Equal("Approval", a.Name);
            Assert.Equal("Workflow Tasks", a.TaskList.Title);
            Assert.Equal("Workflow History", a.HistoryList.Title);
            Assert.True(a.TaskList.Hidden && a.HistoryList.Hidden);
            Assert.True(a.AllowManual && a.AutoStartCreate && a.Enabled);
            Assert.False(a.AutoStartChange);

            // The update must keep the existing association, so the same instance stays the only
            // one.
            wf.UpdateWorkflowAssociation("Orders", site.ID);
            Assert.Same(a, Assert.Single(associations));
            site.RootWeb.WorkflowTemplates.Add(new SPWorkflowTemplate(Guid.NewGuid(), "Escalation"));
            wf.CreateWorkflowAssociation("Orders", "Escalation", site.ID);
            // Adding and then removing a second association by template name leaves the first, so
            // removal affects only the named association.
            wf.RemoveWorkflowAssociationFromList("Orders", "Escalation", site.ID);
            Assert.Same(a, Assert.Single(associations));
        }

        [Fact]
        public void GetLookupItemsRecursiveAllReturnsExactlyTheItemsPointingAtTheID()
        {
            SPList cities = NewSite("Cities").RootWeb.Lists["Cities"];
            AddItem(cities, "Title", "Ulaanbaatar", "Country", "1;#Mongolia");
            AddItem(cities, "Title", "Tokyo", "Country", "2;#Japan");
            AddItem(cities, "Title", "Nowhere");
            AddItem(cities, "Title", "Darkhan", "Country", "1;#Mongolia");
            AddItem(cities, "Title", "Lyon", "Country", "11;#France");
            // The items include one with no Country, one with ID 2, and one with ID 11, whose text
            // starts with 1. The query must therefore match lookup ID 1 exactly, not by prefix,
            // and return the matches in insertion order.
            Assert.Equal(new[] { "Ulaanbaatar", "Darkhan" }, Queries.GetLookupItemsRecursiveAll(cities, "Country", 1).Select(i => i["Title"]));
        }
    }
}
