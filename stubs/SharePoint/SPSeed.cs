// Stand-in for SharePoint Server's configuration database: SPFarm.Local is loaded, on first use,
// from the seed file that the environment variable SHAREPOINT_SEED names (without one the farm
// starts empty). A seed is plain XML:
//
//   <Farm id="farm guid">
//     <Site url="/" id="site guid" rootWebId="root web guid">  url resolved against SHAREPOINT_URL
//                                                                (default http://127.0.0.1:8080/)
//       <SmsAccount serviceUrl="..." userId="..."/>           the web application's SMS account
//       <User login="..." Title="..." EMail="..."/>            a user; the other attributes are
//                                                              fields of its User Information item
//       <RootWeb language="1033">
//         <WorkflowTemplate id="guid" name="..."/>
//         <List title="..." template="GenericList">           template: an SPListTemplateType
//           <Field name="..." type="Text" Required="TRUE"/>  made by the list's CreateNewField from
//                                                              its type name (a type registered in the
//                                                              hive's TEMPLATE/XML is made so too);
//                                                              the other attributes set the field's
//                                                              properties of those names
//           <Item Title="..." Country="1;#Mongolia"/>          values by field name, as text; items
//                                                              get IDs 1, 2, ... in order
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Workflow;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPFarm
    {
        static readonly object gate = new object();
        static SPFarm local;

        /// <summary>The farm, loaded from the seed on first use; a seed that fails to load fails each use.</summary>
        public static SPFarm Local
        {
            get
            {
                lock (gate)
                {
                    if (local == null)
                    {
                        SPFarm farm = new SPFarm();
                        string seed = StandInSettings.Get("Seed", null);
                        if (seed != null)
                            SPSeed.Load(farm, seed);
                        local = farm;
                    }
                    return local;
                }
            }
        }
    }
}

namespace Microsoft.SharePoint
{
    internal static class SPSeed
    {
        internal static void Load(SPFarm farm, string path)
        {
            XElement root = XDocument.Load(path).Root;
            farm.Id = new Guid((string)root.Attribute("id"));
            Uri baseUrl = new Uri(StandInSettings.Get("Url", "http://127.0.0.1:8080/"));
            foreach (XElement s in root.Elements("Site"))
            {
                SPSite site = farm.AddSite(new Uri(baseUrl, (string)s.Attribute("url")).ToString(), new Guid((string)s.Attribute("id")), new Guid((string)s.Attribute("rootWebId")));
                SPWeb web = site.RootWeb;
                foreach (XElement a in s.Elements("SmsAccount"))
                    site.WebApplication.OutboundSmsServiceAccount = new SPMobileMessagingAccount(new Uri((string)a.Attribute("serviceUrl")), (string)a.Attribute("userId"));
                foreach (XElement u in s.Elements("User"))
                {
                    SPListItem item = web.SiteUserInfoList.GetItemById(web.EnsureUser((string)u.Attribute("login")).ID);
                    foreach (XAttribute a in u.Attributes().Where(a => a.Name != "login"))
                        item[a.Name.LocalName] = a.Value;
                }
                XElement w = s.Element("RootWeb");
                if (w == null)
                    continue;
                web.Language = (uint?)w.Attribute("language") ?? 1033;
                foreach (XElement t in w.Elements("WorkflowTemplate"))
                    web.WorkflowTemplates.Add(new SPWorkflowTemplate(new Guid((string)t.Attribute("id")), (string)t.Attribute("name")));
                foreach (XElement l in w.Elements("List"))
                    LoadList(web, l);
            }
        }

        static void LoadList(SPWeb web, XElement l)
        {
            SPListTemplateType template = (SPListTemplateType)Enum.Parse(typeof(SPListTemplateType), (string)l.Attribute("template") ?? "GenericList");
            SPList list = web.Lists[web.Lists.Add((string)l.Attribute("title"), "", template)];
            foreach (XElement f in l.Elements("Field"))
            {
                SPField field = list.Fields.CreateNewField((string)f.Attribute("type"), (string)f.Attribute("name"));
                list.Fields.Add(field);
                foreach (XAttribute a in f.Attributes().Where(a => a.Name != "name" && a.Name != "type"))
                    Set(field, a);
            }
            foreach (XElement i in l.Elements("Item"))
            {
                SPListItem item = list.Items.Add();
                foreach (XAttribute a in i.Attributes())
                    item[a.Name.LocalName] = a.Value;
                item.Update();
            }
        }

        /// <summary>Sets the public property that the attribute names to its value (text, number, TRUE/FALSE or enum name).</summary>
        static void Set(object target, XAttribute a)
        {
            PropertyInfo p = target.GetType().GetProperty(a.Name.LocalName);
            if (p == null || p.GetSetMethod() == null)
                throw new InvalidDataException("Seed: " + target.GetType().Name + " has no settable property " + a.Name.LocalName);
            Type t = p.PropertyType;
            p.SetValue(target, t.IsEnum ? Enum.Parse(t, a.Value, true) : Convert.ChangeType(a.Value, t, CultureInfo.InvariantCulture));
        }
    }
}
