// Stand-in for SharePoint Server's farm, web applications, site collections, webs and request
// context: an in-memory farm. SPFarm.Local.AddSite registers a site collection (fixed IDs) with its
// root web; new SPSite(url) opens the one whose URL the given URL falls under, OpenWeb() the web
// under it; SPContext.Current is the site and web of the current request's URL. Machine paths come
// from environment variables (see SPUtility.cs).
using System;
using System.Collections.Generic;
using System.IO;
using System.Web;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Navigation;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;

namespace Microsoft.SharePoint.Administration
{
    public enum SPUrlZone { Default, Intranet, Internet, Custom, Extranet }
    public enum SPPrefixType { ExplicitInclusion, WildcardInclusion }

    public partial class SPFarm
    {
        internal readonly List<SPSite> Sites = new List<SPSite>();
        readonly List<SPWebApplication> webApps = new List<SPWebApplication>();

        /// <summary>The farm's ID; a seed sets a fixed one.</summary>
        public Guid Id { get; set; } = Guid.NewGuid();

        /// <summary>
        /// Stand-in: adds a site collection at url, with its root web and hidden user information
        /// list, to the web application of the URL's scheme, host and port.
        /// </summary>
        public SPSite AddSite(string url, Guid siteId, Guid rootWebId)
        {
            url = SPSite.Normalize(url);
            string root = new Uri(url).GetLeftPart(UriPartial.Authority);
            lock (Sites)
            {
                SPWebApplication app = webApps.Find(a => a.Url == root);
                if (app == null)
                    webApps.Add(app = new SPWebApplication(root));
                SPSite site = new SPSite(siteId, url, app);
                site.AddWeb(url, rootWebId);
                SPList users = site.RootWeb.Lists[site.RootWeb.Lists.Add("User Information List", "", SPListTemplateType.UserInformation)];
                users.Hidden = true;
                Sites.Add(site);
                return site;
            }
        }

        /// <summary>The site collection whose URL is the longest one the URL falls under, or null.</summary>
        internal SPSite FindSite(string url)
        {
            lock (Sites)
            {
                SPSite found = null;
                foreach (SPSite s in Sites)
                    if (SPSite.Under(url, s.Url) && (found == null || s.Url.Length > found.Url.Length))
                        found = s;
                return found;
            }
        }
    }

    public partial class SPWebApplication
    {
        internal readonly string Url;

        internal SPWebApplication(string url)
        {
            Url = url;
            Prefixes = new List<SPPrefix> { new SPPrefix("", SPPrefixType.ExplicitInclusion), new SPPrefix("sites", SPPrefixType.WildcardInclusion) };
        }

        /// <summary>Managed paths: the root and "sites/*" as a new web application has them.</summary>
        public List<SPPrefix> Prefixes { get; private set; }

        /// <summary>The SMS service account; none until one is set.</summary>
        public SPMobileMessagingAccount OutboundSmsServiceAccount { get; set; }

        /// <summary>The IIS folder is this machine's folder set as SHAREPOINT_IISPATH, holding App_GlobalResources as a web application's does.</summary>
        public SPIisSettings GetIisSettingsWithFallback(SPUrlZone zone)
        {
            DirectoryInfo path = new DirectoryInfo(StandInSettings.Get("IisPath", AppDomain.CurrentDomain.BaseDirectory));
            path.CreateSubdirectory("App_GlobalResources");
            return new SPIisSettings(path);
        }
    }

    public class SPIisSettings
    {
        internal SPIisSettings(DirectoryInfo path) { Path = path; }
        public DirectoryInfo Path { get; private set; }
    }

    public class SPPrefix
    {
        public SPPrefix(string name, SPPrefixType type) { Name = name; PrefixType = type; }
        public string Name { get; private set; }
        public SPPrefixType PrefixType { get; private set; }
    }
}

namespace Microsoft.SharePoint
{
    public class SPException : Exception
    {
        public SPException(string message) : base(message) { }
    }

    /// <summary>
    /// A site collection. Each object opened by URL or ID shares the registered one's webs and
    /// users, so a change made through one is seen through all.
    /// </summary>
    public partial class SPSite : IDisposable
    {
        readonly SPSite home;
        readonly string openUrl;
        readonly List<SPWeb> webs;
        internal readonly List<SPUser> Users;

        internal SPSite(Guid id, string url, SPWebApplication app)
        {
            home = this;
            ID = id;
            Url = openUrl = url;
            WebApplication = app;
            webs = new List<SPWeb>();
            Users = new List<SPUser>();
        }

        SPSite(SPSite registered, string openUrl)
        {
            home = registered;
            ID = registered.ID;
            Url = registered.Url;
            WebApplication = registered.WebApplication;
            webs = registered.webs;
            Users = registered.Users;
            this.openUrl = openUrl ?? Url;
        }

        /// <summary>Opens the site collection that the URL (any page URL of it) falls under.</summary>
        public SPSite(string requestUrl) : this(Found(SPFarm.Local.FindSite(requestUrl), requestUrl), Normalize(requestUrl)) { }

        public SPSite(Guid id) : this(Found(SPFarm.Local.Sites.Find(s => s.ID == id), id.ToString()), null) { }

        static SPSite Found(SPSite site, string what)
        {
            if (site == null)
                throw new FileNotFoundException("No site collection at " + what);
            return site;
        }

        public Guid ID { get; private set; }
        public string Url { get; private set; }
        public SPWebApplication WebApplication { get; private set; }
        public string ServerRelativeUrl { get { return new Uri(Url).AbsolutePath; } }
        public SPWeb RootWeb { get { return webs[0]; } }

        /// <summary>The web with the longest URL that the URL this site was opened with falls under.</summary>
        public SPWeb OpenWeb()
        {
            SPWeb found = null;
            foreach (SPWeb w in webs)
                if (Under(openUrl, w.Url) && (found == null || w.Url.Length > found.Url.Length))
                    found = w;
            return found;
        }

        /// <summary>Stand-in: adds a web (the root web first) at url with a fixed ID.</summary>
        public SPWeb AddWeb(string url, Guid id)
        {
            SPWeb web = new SPWeb(home, id, Normalize(url));
            webs.Add(web);
            return web;
        }

        public void Dispose() { }

        internal static string Normalize(string url)
        {
            return new Uri(url).GetLeftPart(UriPartial.Path).TrimEnd('/');
        }

        internal static bool Under(string url, string baseUrl)
        {
            url = Normalize(url);
            return url.Equals(baseUrl, StringComparison.OrdinalIgnoreCase) || url.StartsWith(baseUrl + "/", StringComparison.OrdinalIgnoreCase);
        }
    }

    public partial class SPWeb : IDisposable
    {
        internal SPWeb(SPSite site, Guid id, string url)
        {
            Site = site;
            ID = id;
            Url = url;
            Lists = new SPListCollection(this);
            Navigation = new SPNavigation();
            WorkflowTemplates = new SPWorkflowTemplateCollection();
        }

        public Guid ID { get; private set; }
        public string Url { get; private set; }
        public SPSite Site { get; private set; }
        public string ServerRelativeUrl { get { return new Uri(Url).AbsolutePath; } }
        public uint Language { get; set; } = 1033;
        public string MasterUrl { get; set; } = "/_catalogs/masterpage/seattle.master";
        public string CustomMasterUrl { get; set; } = "/_catalogs/masterpage/seattle.master";
        public bool AllowUnsafeUpdates { get; set; }
        public SPListCollection Lists { get; private set; }
        public SPNavigation Navigation { get; private set; }
        public SPWorkflowTemplateCollection WorkflowTemplates { get; private set; }
        public SPList SiteUserInfoList { get { return Site.RootWeb.Lists["User Information List"]; } }

        /// <summary>The web's properties are kept as they are set; there is nothing more to save.</summary>
        public void Update() { }

        public void Dispose() { }
    }

    /// <summary>The site collection and web that the current request's URL falls under.</summary>
    public partial class SPContext
    {
        /// <summary>Null outside a request; Site and Web are null when no site collection holds the URL.</summary>
        public static SPContext Current
        {
            get
            {
                HttpContext http = HttpContext.Current;
                if (http == null)
                    return null;
                SPContext context = http.Items[typeof(SPContext)] as SPContext;
                if (context == null)
                {
                    context = new SPContext();
                    string url = http.Request.Url.ToString();
                    if (SPFarm.Local.FindSite(url) != null)
                    {
                        context.Site = new SPSite(url);
                        context.Web = context.Site.OpenWeb();
                    }
                    http.Items[typeof(SPContext)] = context;
                }
                return context;
            }
        }

        public SPSite Site { get; private set; }
        public SPWeb Web { get; private set; }
    }
}
