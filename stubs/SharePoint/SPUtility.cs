// Stand-in for SharePoint Server's utilities: the hive folders, localized strings from the
// product's .resx files, and mail sent through System.Net.Mail.
//
// The stand-in's machine paths are set by environment variables, else take the default:
//   SHAREPOINT_HIVE        SharePoint's hive (its "15" folder); Resources under it holds the .resx
//                          files. Default: the application's base folder.
//   SHAREPOINT_IISPATH     the web application's IIS folder. Default: the application's base folder.
//   SHAREPOINT_MAILPICKUP  the pickup folder SendEmail writes mail to. Default: <temp>/SharePointMail.
// (Not appSettings: on Mono, reading them fails while a request context exists outside a hosted
// application, as in tests.)
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Web;
using System.Xml.Linq;

namespace Microsoft.SharePoint.Utilities
{
    internal static class StandInSettings
    {
        internal static string Get(string name, string fallback)
        {
            string value = Environment.GetEnvironmentVariable("SHAREPOINT_" + name.ToUpperInvariant());
            return string.IsNullOrEmpty(value) ? fallback : value;
        }
    }

    public static partial class SPUtility
    {
        /// <summary>A folder of the hive; the hive is the one version set as SHAREPOINT_HIVE.</summary>
        public static string GetVersionedGenericSetupPath(string path, int version)
        {
            return Path.Combine(StandInSettings.Get("Hive", AppDomain.CurrentDomain.BaseDirectory), path);
        }

        /// <summary>
        /// The text for "$Resources:key" or "$Resources:file,key" (blanks trimmed) from
        /// file.culture.resx, else file.resx, in the hive's Resources folder; the source as given
        /// when it is no such reference or no file holds the key.
        /// </summary>
        public static string GetLocalizedString(string source, string defaultResourceFile, uint language)
        {
            const string prefix = "$Resources:";
            string key = source.Trim();
            if (!key.StartsWith(prefix, StringComparison.Ordinal))
                return source;
            key = key.Substring(prefix.Length);
            string file = defaultResourceFile;
            int comma = key.IndexOf(',');
            if (comma >= 0)
            {
                file = key.Substring(0, comma);
                key = key.Substring(comma + 1);
            }
            key = key.Trim();
            string folder = GetVersionedGenericSetupPath("Resources", 15);
            string path = Path.Combine(folder, file.Trim() + "." + new CultureInfo((int)language).Name + ".resx");
            if (!File.Exists(path))
                path = Path.Combine(folder, file.Trim() + ".resx");
            if (!File.Exists(path))
                return source;
            XElement data = XDocument.Load(path).Root.Elements("data").FirstOrDefault(d => (string)d.Attribute("name") == key);
            return data == null ? source : (string)data.Element("value") ?? "";
        }

        /// <summary>
        /// Sends the mail from the web's host through System.Net.Mail into the SHAREPOINT_MAILPICKUP
        /// folder: the body HTML-encoded when htmlEncode, as HTML when htmlBody. False when it fails.
        /// </summary>
        public static bool SendEmail(SPWeb web, bool htmlEncode, bool htmlBody, string to, string subject, string body)
        {
            try
            {
                string folder = StandInSettings.Get("MailPickup", Path.Combine(Path.GetTempPath(), "SharePointMail"));
                Directory.CreateDirectory(folder);
                using (MailMessage mail = new MailMessage("sharepoint@" + new Uri(web.Url).Host, to.Replace(';', ','), subject, htmlEncode ? HttpUtility.HtmlEncode(body) : body))
                using (SmtpClient smtp = new SmtpClient { DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory, PickupDirectoryLocation = folder })
                {
                    mail.IsBodyHtml = htmlBody;
                    smtp.Send(mail);
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
