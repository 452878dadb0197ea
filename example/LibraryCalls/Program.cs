/*
 * Main gives the farm its input through environment variables, opens the site collection at
 * SHAREPOINT_URL and then runs the CalsaVio calls one block at a time, each headed by Block and
 * followed by what it left in the farm. The variables are set only where the caller has not set
 * them, and this happens before any SharePoint object is created. The later blocks reuse the site,
 * its root web, the users made at 226 and the Orders list, so their order matters. Helper methods
 * below do the printing.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using CalsaVio.Core;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.MobileMessage;
using Microsoft.SharePoint.Navigation;
using Microsoft.SharePoint.Workflow;

namespace LibraryCalls
{
    /// <summary>
    /// Makes each CalsaVio library call against the stand-in farm seeded from example/farm.xml and
    /// prints what it changed, read back from the farm.
    /// </summary>
    class Program
    {
        static void Main()
        {
            // Goes three levels up from the output folder. For example,
            // example/LibraryCalls/bin/Debug/ leads to example/, where farm.xml is looked for.
            string example = Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "..", "..", ".."));
            // Each run gets a new folder, named from the first 8 hex digits of a fresh Guid. Mail
            // and IIS files from earlier runs therefore never appear in the listings at 222 and
            // 242.
            string temp = Path.Combine(Path.GetTempPath(), "LibraryCalls-" + Guid.NewGuid().ToString("N").Substring(0, 8));
            Default("SHAREPOINT_SEED", Path.Combine(example, "farm.xml"));
            Default("SHAREPOINT_MAILPICKUP", Path.Combine(temp, "mail"));
            Default("SHAREPOINT_IISPATH", Path.Combine(temp, "iis"));
            string url = Environment.GetEnvironmentVariable("SHAREPOINT_URL") ?? "http://127.0.0.1:8080/";

            using (SPSite site = new SPSite(url))
            {
                SPWeb web = site.RootWeb;
                Console.WriteLine("Site collection {0} (ID {1}), farm {2}", site.Url, site.ID, SPFarm.Local.Id);

                Block("NavigationMenu.CreateCT, twice the same, then deleteCT(\"/about\")");
                NavigationMenu menu = new NavigationMenu(site);
                // The same array is passed to CreateCT at 204 and again at 206, so the listing at
                // 207 shows what a repeated call with identical items leaves behind.
                MenuItem[] calsavio = { new MenuItem("$Resources:siteaction_CalsaVio", "/calsavio"), new MenuItem("$Resources:siteaction_settings", "/_layouts/CalsaVio/Settings.aspx"), new MenuItem("$Resources:siteaction_activation", "/_layouts/CalsaVio/Activate.aspx") };
                menu.CreateCT(calsavio);
                menu.CreateCT(new[] { new MenuItem("about_company", "/about"), new MenuItem("$Resources:siteaction_about", "/about/weltera.aspx") });
                menu.CreateCT(calsavio);
                QuickLaunch(web);
                // Printing the Quick Launch before and after this call shows which nodes deleteCT
                // takes away for the URL "/about".
                menu.deleteCT("/about");
                Console.WriteLine("  after deleteCT:");
                QuickLaunch(web);

                Block("SetTheme.DoChange with 3, then 12");
                // Each ID is applied in turn, and the master page URLs are read back after each
                // one.
                foreach (int id in new[] { 3, 12 })
                {
                    SetTheme.DoChange(url, id);
                    Console.WriteLine("  {0}: master {1}, custom master {2}", id, web.MasterUrl, web.CustomMasterUrl);
                }

                Block("ResourceCopy.DoCopy(webApp)");
                new ResourceCopy().DoCopy(site.WebApplication);
                // Lists the App_GlobalResources folder under the default zone's IIS path, which is
                // where the files copied by DoCopy are expected.
                string resources = Path.Combine(site.WebApplication.GetIisSettingsWithFallback(SPUrlZone.Default).Path.FullName, "App_GlobalResources");
                foreach (string f in Directory.GetFiles(resources))
                    Console.WriteLine("  {0} ({1} bytes)", f, new FileInfo(f).Length);

                WorkflowActivities wa = new WorkflowActivities();
                // EnsureUser returns both users, adding them to the web when they are missing.
                // Their IDs make the "id;#name" lookup values used below.
                SPUser bat = web.EnsureUser("WELTERA\\bat"), saraa = web.EnsureUser("WELTERA\\saraa");
                // Builds a collection holding one user from the "ID;#display name" form.
                SPFieldUserValueCollection approvers = new SPFieldUserValueCollection(web, bat.ID + ";#Bat Erdene");

                Block("WorkflowActivities.addItemToNotificationList, with users, then with \"id;#name\"");
                // The first call passes a user collection and false. The second, at 231, passes a
                // single "id;#name" string, an empty image and true, so the printed rows can be
                // compared.
                wa.addItemToNotificationList(web, "New order", "Order 1 waits for approval", approvers, "/Lists/Orders/DispForm.aspx?ID=1", "Orders", DateTime.Today.AddDays(7), "/_layouts/images/order.png", false);
                wa.addItemToNotificationList(web, "Order approved", "Order 1 is approved", saraa.ID + ";#Saraa Dorj", "/Lists/Orders/DispForm.aspx?ID=1", "Orders", DateTime.Today.AddDays(7), "", true);
                foreach (SPListItem i in web.Lists["NotifyList"].Items)
                    Console.WriteLine("  NotifyList #{0}: {1} | {2} | user {3} | expires {4:yyyy-MM-dd} | read {5}", i.ID, i["Title"], i["data"], i["user"], i["expired"], i["read_status"]);

                Block("WorkflowActivities.createTask");
                wa.createTask(web, "Approve Order 1", approvers, DateTime.Today, DateTime.Today.AddDays(2), "Check the amount");
                foreach (SPListItem i in web.Lists["Workflow Tasks"].Items)
                    Console.WriteLine("  Workflow Tasks #{0}: {1}, assigned to {2}, due {3:yyyy-MM-dd}", i.ID, i["Title"], i["AssignedTo"], i["DueDate"]);

                Block("WorkflowActivities.sendMail");
                wa.sendMail(web, "bat@weltera.example", "New order", "Order 1 <120> waits for you.");
                // Only the To and Subject lines are kept, plus any line containing "&lt;". That
                // shows whether the "<120>" in the body was written HTML-encoded.
                foreach (string f in Directory.GetFiles(Environment.GetEnvironmentVariable("SHAREPOINT_MAILPICKUP"), "*.eml"))
                    Console.WriteLine("  {0}: {1}", Path.GetFileName(f), string.Join(" | ", File.ReadAllLines(f).Where(l => l.StartsWith("To:") || l.StartsWith("Subject:") || l.Contains("&lt;"))));

                Block("WorkflowActivities.setAlertToListItem");
                // Needs an item with ID 1 in Orders, taken from the seed data.
                SPListItem order = web.Lists["Orders"].GetItemById(1);
                wa.setAlertToListItem(order, bat, "Order 1 changed");
                foreach (SPAlert a in bat.Alerts)
                    Console.WriteLine("  alert of {0}: \"{1}\" on {2} #{3}, {4}, {5}, {6}", bat.LoginName, a.Title, a.Item.ParentList.Title, a.Item.ID, a.DeliveryChannels, a.EventType, a.AlertFrequency);

                Block("WorkflowActivities.SplitLongMessage and sendMessage");
                // The sentence has 39 characters. Five copies joined by single spaces make 5 × 39
                // + 4 = 199 characters, and the line prints how SplitLongMessage cuts them.
                string text = string.Join(" ", Enumerable.Repeat("Order 1 of 120 waits for your approval.", 5));
                Console.WriteLine("  {0} chars split into chunks of {1}", text.Length, string.Join(", ", WorkflowActivities.SplitLongMessage(text).Select(c => c.Length)));
                // Both recipients are given in one semicolon-separated string.
                wa.sendMessage(site, "+97699112233; +97688112233", text);
                // The last message recorded by the web service is parsed as XML and printed on one
                // line.
                Console.WriteLine("  SMS account {0}; sent: {1}", site.WebApplication.OutboundSmsServiceAccount.UserId, XElement.Parse(SPMobileMessageWebService.SentMessages.Last()).ToString(SaveOptions.DisableFormatting));

                Block("WorkflowActivities.addFieldToList(siteId, \"Orders\")");
                wa.addFieldToList(site.ID, "Orders");
                foreach (SPField f in web.Lists["Orders"].Fields)
                    Console.WriteLine("  {0} ({1}, static {2}){3}{4}{5}", f.Title, f.TypeAsString, f.StaticName, f.Required ? " required" : "",
                        f is SPFieldChoice ? " choices " + string.Join("/", ((SPFieldChoice)f).Choices.Cast<string>()) : "", (f.DefaultValue ?? f.DefaultFormula) != null ? ", default " + (f.DefaultValue ?? f.DefaultFormula) : "");

                Block("WorkflowActivities.getUserInfo and getWorkflowConfiguration");
                // Reads the user's "EMail" property through the user value.
                Console.WriteLine("  EMail of {0}: {1}", bat.LoginName, wa.getUserInfo(web, new SPFieldUserValue(web, bat.ID, "Bat Erdene"), "EMail"));
                SPListItem config = wa.getWorkflowConfiguration(web, "Orders");
                Console.WriteLine("  configuration of Orders: #{0} {1}, approvers {2}, {3}", config.ID, config["Title"], config["Approvers"], config["NotificationType"]);

                Block("WorkflowAssociation.CreateWorkflowAssociation (Approval, Escalation), Update, Remove Escalation on Orders");
                new WorkflowAssociation().CreateWorkflowAssociation("Orders", "Approval", site.ID);
                // Both associations are created before the listing, so the loop at 272 shows each
                // one with its task and history lists. The line at 274 then shows every list,
                // marking the hidden ones.
                new WorkflowAssociation().CreateWorkflowAssociation("Orders", "Escalation", site.ID);
                SPList orders = web.Lists["Orders"];
                foreach (SPWorkflowAssociation a in orders.WorkflowAssociations)
                    Console.WriteLine("  created: {0}", Shown(a));
                Console.WriteLine("  lists now: {0}", string.Join(", ", web.Lists.Select(l => l.Title + (l.Hidden ? " (hidden)" : ""))));
                new WorkflowAssociation().UpdateWorkflowAssociation("Orders", site.ID);
                // Index 0 is the first association on Orders, which is expected to be the one
                // added at 269.
                Console.WriteLine("  updated: {0}", Shown(orders.WorkflowAssociations[0]));
                new WorkflowAssociation().RemoveWorkflowAssociationFromList("Orders", "Escalation", site.ID);
                Console.WriteLine("  removed Escalation, left: {0}", string.Join(", ", orders.WorkflowAssociations.Select(a => a.Name)));

                Block("Queries.GetLookupItemsRecursiveAll(Cities, \"Country\", 2)");
                foreach (SPListItem i in Queries.GetLookupItemsRecursiveAll(web.Lists["Cities"], "Country", 2))
                    Console.WriteLine("  Cities #{0}: {1} ({2})", i.ID, i["Title"], i["Country"]);
            }
        }

        /// <summary>
        /// An empty value counts as unset. A value the caller has set always wins, and the change
        /// stays within this process.
        /// </summary>
        static void Default(string name, string value)
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable(name)))
                Environment.SetEnvironmentVariable(name, value);
        }

        /// <summary>
        /// The blank line keeps each block's output apart from the one before it.
        /// </summary>
        static void Block(string title)
        {
            Console.WriteLine();
            Console.WriteLine(title);
        }

        /// <summary>
        /// Puts an association's name, template, task and history list titles, and its start and
        /// enabled flags on one line.
        /// </summary>
        static string Shown(SPWorkflowAssociation a)
        {
            return string.Format("{0} of template {1}, tasks in {2}, history in {3}, manual {4}, on create {5}, on change {6}, enabled {7}",
                a.Name, a.BaseTemplate.Name, a.TaskList.Title, a.HistoryList.Title, a.AllowManual, a.AutoStartCreate, a.AutoStartChange, a.Enabled);
        }

        /// <summary>
        /// Prints each top-level Quick Launch node with its NodeType property and one level of
        /// children. Deeper nodes are not printed.
        /// </summary>
        static void QuickLaunch(SPWeb web)
        {
            foreach (SPNavigationNode n in web.Navigation.QuickLaunch)
            {
                Console.WriteLine("  {0} -> {1} ({2})", n.Title, n.Url, n.Properties["NodeType"]);
                foreach (SPNavigationNode c in n.Children)
                    Console.WriteLine("    {0} -> {1}", c.Title, c.Url);
            }
        }
    }
}
