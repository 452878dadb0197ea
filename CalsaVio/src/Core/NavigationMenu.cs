/*
 * Adds and removes headed groups of links in the Quick Launch of the web opened from
 * siteCollection. CreateCT takes an array whose first MenuItem is the heading and whose other
 * items are its links. It translates their texts from WELTERA.Menu in the web's language and adds
 * the group unless a top-level node with the heading's URL already exists. deleteCT removes such a
 * node by URL, and MakeHeaderNode sets the properties that turn a node into a heading.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Navigation;

namespace CalsaVio.Core
{
    /// <summary>
    /// Read-only pair of display text and URL; the text may be a "$Resources:" key.
    /// </summary>
    public class MenuItem
    {
        string _Text = "";
        string _Url = "";
        public MenuItem(string Text, string Url)
        {
            _Text = Text;
            _Url = Url;


        }
        public string Text
        {
            get { return _Text; }
        }
        public string Url
        {
            get { return _Url; }
        }
    }
    public class NavigationMenu : baseSite
    {
        readonly string defaultResourceFile = "WELTERA.Menu";
       

        public NavigationMenu(SPSite siteCollection) : base(siteCollection) { this.siteCollection = siteCollection; }
        public void CreateCT(MenuItem[] nmenu)
        {
            if (nmenu == null || nmenu.Length == 0)
                return;

            using (SPWeb root = siteCollection.OpenWeb())
            {
                Localization l = new Localization();
                SPNavigationNodeCollection collNavigationNode = root.Navigation.QuickLaunch;
                uint lang = 1033;
                if (root != null)
                    lang = root.Language;
                SPNavigationNode node = null;
                bool addnew = true;
                // Only top-level Quick Launch nodes are compared, by exact URL. When one matches,
                // nothing changes, so neither the heading nor its links are updated.
                for (int i = 0; i < collNavigationNode.Count; i++)
                {
                    if (collNavigationNode[i].Url == nmenu[0].Url)
                    {
                        node = collNavigationNode[i];
                        addnew = false;
                        break;
                    }
                }
                if (addnew)
                {
                    node = new SPNavigationNode(l.Trans(nmenu[0].Text, defaultResourceFile, lang), nmenu[0].Url, true);
                    // The "about_company" test runs on the raw, untranslated text, so it matches
                    // the resource key rather than the shown label. Such a heading goes first; all
                    // others go last.
                    if (nmenu[0].Text.Contains("about_company"))
                        node = collNavigationNode.AddAsFirst(node);
                    else
                        node = collNavigationNode.AddAsLast(node);
                    node.MakeHeaderNode();
                    // Links are appended in array order under the heading; nmenu[0] is never added
                    // as a child.
                    for (int i = 1; i < nmenu.Length; i++)
                    {
                        // Child URLs are prefixed with the web's server-relative URL, e.g.
                        // "/sites/hr" + "/Lists/News" gives "/sites/hr/Lists/News" (the root web's
                        // "/" adds nothing). The heading URL is used as given.
                        SPNavigationNode child = new SPNavigationNode(l.Trans(nmenu[i].Text, defaultResourceFile, lang), root.ServerRelativeUrl.TrimEnd('/') + nmenu[i].Url, true);
                        node.Children.AddAsLast(child);
                    }
                    // Saves the heading again after its children are added; MakeHeaderNode has
                    // already saved it once.
                    node.Update();
                }
                root.Dispose();
            }
        }

        /// <summary>
        /// Returns the managed path a site sits under, or "" when site is null, its URL is empty or
        /// no prefix matches. For "/sites/hr", a wildcard prefix "sites" matches because the part
        /// before the last '/' is "/sites". An explicit prefix must match the whole URL, so
        /// "/search" matches "search". When several prefixes match, the last one in the list wins.
        /// </summary>
        string GetManagedPath(SPSite site)
        {
            string managedPath = "";
            if (site == null)
                return managedPath;
            string siteURL = site.ServerRelativeUrl;
            if (siteURL.Length == 0)
                return managedPath;

            foreach (SPPrefix prefix in site.WebApplication.Prefixes)
            {
                switch (prefix.PrefixType)
                {
                    case SPPrefixType.ExplicitInclusion:
                        if (siteURL == "/" + prefix.Name || siteURL == prefix.Name)
                            managedPath = prefix.Name;
                        break;
                    case SPPrefixType.WildcardInclusion:
                        if (siteURL.Substring(0, siteURL.LastIndexOf("/")) == "/" + prefix.Name)
                            managedPath = prefix.Name;
                        break;
                }
            }

            return managedPath;
        }

        public void deleteCT(string URL)
        {
            using (SPWeb root = siteCollection.OpenWeb())
            {
                SPNavigationNodeCollection collNavigationNode = root.Navigation.QuickLaunch;
               
                // Removes at most one node, the first top-level node whose URL equals URL exactly;
                // child nodes are not searched.
                for (int i = 0; i < collNavigationNode.Count; i++)
                {
                    if (collNavigationNode[i].Url == URL)
                    {
                        collNavigationNode[i].Delete();
                        break;
                    }

                }

                root.Dispose();
            }
        }
        public void FindCT()
        {
        }
    }
    public static class SPNavigationNodeExtensions
    {
        /// <summary>
        /// Sets the property bag that marks the node as a heading with a blank URL and an empty
        /// target, audience and description. It stamps both dates with local time, then saves the
        /// node.
        /// </summary>
        public static void MakeHeaderNode(this SPNavigationNode node)
        {
            node.Properties["BlankUrl"] = "True";
            node.Properties["LastModifiedDate"] = DateTime.Now;
            node.Properties["Target"] = "";
            node.Properties["vti_navsequencechild"] = "true";
            node.Properties["UrlQueryString"] = "";
            node.Properties["CreatedDate"] = DateTime.Now;
            node.Properties["Description"] = "";
            node.Properties["UrlFragment"] = "";
            node.Properties["NodeType"] = "Heading";
            node.Properties["Audience"] = "";
            node.Update();
        }
    }
}
