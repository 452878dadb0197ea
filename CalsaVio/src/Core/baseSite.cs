using Microsoft.SharePoint;

namespace CalsaVio.Core
{
    /// <summary>
    /// Base for classes that work on one site collection.
    /// </summary>
    public class baseSite
    {
        protected SPSite siteCollection;

        public baseSite(SPSite siteCollection)
        {
            this.siteCollection = siteCollection;
        }
    }
}
