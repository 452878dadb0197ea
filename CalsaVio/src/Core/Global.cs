using System;
using System.Globalization;
using Weltera.Activation;

namespace CalsaVio.Core
{
    /// <summary>
    /// Licence state of a URL: a valid key stored for its site collection, site or farm, or the
    /// running trial.
    /// </summary>
    public class Global : Activate
    {
        /// <summary>
        /// Length of the trial in days, counted from the first time it is asked on this machine.
        /// </summary>
        public const int TrialDays = 30;
        const string TrialStartName = "trialstart";

        /// <summary>
        /// A running trial counts as a licence.
        /// </summary>
        public bool IsLicencedByUrl(string url, int proID)
        {
            return IsLicencedByUrl(url, proID, true);
        }

        /// <summary>
        /// True when the key stored for the site collection, the site or the farm of the URL passes
        /// IsValidLicence as the activation page accepts it: against the site-collection, farm or
        /// site ID or this machine's MAC address; with countTrial a running trial counts too.
        /// </summary>
        public bool IsLicencedByUrl(string url, int proID, bool countTrial)
        {
            RegEdit reg = new RegEdit();
            string[] ids = { Config.GetID(url, Config.LicenseType.SiteCollectionLicense), Config.GetID(url, Config.LicenseType.FarmLicense), Config.GetID(url, Config.LicenseType.SiteLicense) };
            foreach (string scopeId in ids)
            {
                // The MAC address is read only when a key is stored.
                object key = reg.Read(Config.RegKeyPath + "\\" + scopeId, baseConfig.license, true);
                if (key != null && (Array.Exists(ids, id => IsValidLicence(key.ToString(), id, proID)) || IsValidLicence(key.ToString(), GetMACAddress(), proID)))
                    return true;
            }
            return countTrial && CheckTrial() > 0;
        }

        /// <summary>
        /// Days left of the trial, 0 or less once it is over. The first call on this machine keeps
        /// today as the first-use date under software\Weltera; a date that cannot be read counts
        /// as over, and a later one never gives more than the whole period.
        /// </summary>
        public int CheckTrial()
        {
            RegEdit reg = new RegEdit();
            object stored = reg.Read(Config.RegKeyPath, TrialStartName, true);
            DateTime start = DateTime.Today;
            if (stored == null)
                reg.Write(Config.RegKeyPath, TrialStartName, start.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), true);
            else if (!DateTime.TryParseExact(stored.ToString(), "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out start))
                return 0;
            return TrialDays - Math.Max(0, (DateTime.Today - start).Days);
        }
    }
}
