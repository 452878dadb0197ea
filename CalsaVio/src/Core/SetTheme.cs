using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace CalsaVio.Core
{
    public class SetTheme
    {
        public SetTheme()
        {
        }


        /// <summary>
        /// An id from 0 to 8 selects WELTERA{id}v15.master, so 3 gives WELTERA3v15.master; any
        /// other id uses WELTERA0v15.master. The same file is set as both the master and the
        /// custom master of the root web.
        /// </summary>
        public static void DoChange(string url, int id)
        {

            using (SPSite site = new SPSite(url))
            {
                SPWeb root = site.RootWeb;
                string master = "/_catalogs/masterpage/WELTERA0v15.master";
                if (id >= 0 && id < 9)
                    master = string.Format("/_catalogs/masterpage/WELTERA{0}v15.master", id);
                root.MasterUrl = master;
                root.CustomMasterUrl = master;
                root.Update();
                root.Dispose();
                
                site.Dispose();

            }
        }
    }
}
