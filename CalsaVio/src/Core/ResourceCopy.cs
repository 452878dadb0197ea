/*
 * Resolves the web application's Default zone IIS folder, then copies each matching .resx file
 * into it, overwriting any file with the same name.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using System.IO;

namespace CalsaVio.Core
{
    /// <summary>
    /// Copies WELTERA.*.resx files from the hive's Resources folder into the web application's
    /// App_GlobalResources folder.
    /// </summary>
    public class ResourceCopy
    {
        /// <summary>
        /// Reads the Default zone's IIS settings, falling back to another zone when that zone has
        /// none.
        /// </summary>
        string GetWebAppPath(SPWebApplication webApplication)
        {
            return webApplication.GetIisSettingsWithFallback(SPUrlZone.Default).Path.ToString();
        }

        /// <summary>
        /// Errors while resolving the IIS path propagate, since that call comes before the try. Any
        /// error during the copy is swallowed and ends the loop, so the files after a failing one
        /// are not copied. A missing Resources folder copies nothing.
        /// </summary>
        public void DoCopy(SPWebApplication webApplication)
        {
           
            string webAppPath = GetWebAppPath(webApplication);
            try
            {
                webAppPath = Path.Combine(webAppPath, "App_GlobalResources");
                string resPath = SPUtility.GetVersionedGenericSetupPath("Resources", 15);
                if (Directory.Exists(resPath))
                {
                    string[] files = Directory.GetFiles(resPath, "*.resx");
                    foreach (string sf in files)
                    {
                        string filename = Path.GetFileName(sf);
                        if (filename.StartsWith("WELTERA."))
                        {
                            string destfile = Path.Combine(webAppPath, filename);
                            File.Copy(sf, destfile, true);

                        }
                    }
                }
            }
            catch 
            {
            }


        }
    }
}
