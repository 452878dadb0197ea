using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Weltera.Activation;

namespace CalsaVio.Core
{
    /// <summary>
    /// IDs of a URL's licence scopes, and the licence keys stored for them in the registry.
    /// </summary>
    public static class Config
    {
        public enum LicenseType { SiteCollectionLicense, FarmLicense, SiteLicense }

        /// <summary>
        /// Registry key under which each scope's values are kept, in a subkey named by its ID.
        /// </summary>
        internal const string RegKeyPath = "software\\Weltera";

        /// <summary>
        /// The ID of the scope (site collection, farm or site) of the URL, as the last six bytes
        /// of its Guid in the "XX-XX-XX-XX-XX-XX" form that the licence check compares.
        /// </summary>
        public static string GetID(string url, LicenseType type)
        {
            Guid id;
            if (type == LicenseType.FarmLicense)
                id = SPFarm.Local.Id;
            else
                using (SPSite site = new SPSite(url))
                using (SPWeb web = site.OpenWeb())
                    id = type == LicenseType.SiteLicense ? web.ID : site.ID;
            string hex = id.ToString("N").Substring(20).ToUpperInvariant();
            string value = hex.Substring(0, 2);
            for (int i = 2; i < hex.Length; i += 2)
                value += "-" + hex.Substring(i, 2);
            return value;
        }

        /// <summary>
        /// The scope's ID as the activation page shows it.
        /// </summary>
        public static string GetFullID(string url, LicenseType type)
        {
            return GetID(url, type);
        }

        /// <summary>
        /// Stores the value under the scope's ID, where Global.IsLicencedByUrl reads the key back.
        /// </summary>
        public static void WriteLicense(string url, LicenseType type, string name, string value)
        {
            new RegEdit().Write(RegKeyPath + "\\" + GetID(url, type), name, value, true);
        }

        /// <summary>
        /// Scheme, host and port of the URL, e.g. "http://server:8080".
        /// </summary>
        public static string GetRootSite(string url)
        {
            return new Uri(url).GetLeftPart(UriPartial.Authority);
        }
    }
}
