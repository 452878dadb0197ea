// Stand-in for SharePoint Server's users, user field values and alerts: a site collection's users
// are the items of its hidden User Information List (a user's ID is its item's ID), each user
// keeping the alerts set for it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.SharePoint
{
    public enum SPAlertFrequency { Immediate, Daily, Weekly }
    public enum SPAlertType { Item, List }
    [Flags]
    public enum SPAlertDeliveryChannels { Email = 1, Sms = 2 }
    public enum SPEventType { Add, Modify, Delete, All }

    public partial class SPWeb
    {
        /// <summary>The site collection's user with the login name, added to it when missing.</summary>
        public SPUser EnsureUser(string loginName)
        {
            lock (Site.Users)
            {
                SPUser user = Site.Users.Find(u => string.Equals(u.LoginName, loginName, StringComparison.OrdinalIgnoreCase));
                if (user != null)
                    return user;
                SPListItem item = SiteUserInfoList.Items.Add();
                item["Name"] = loginName;
                item["Title"] = loginName;
                item.Update();
                user = new SPUser(item.ID, loginName);
                Site.Users.Add(user);
                return user;
            }
        }
    }

    public partial class SPUser
    {
        internal SPUser(int id, string loginName)
        {
            ID = id;
            LoginName = loginName;
            Alerts = new SPAlertCollection();
        }

        public int ID { get; private set; }
        public string LoginName { get; private set; }
        public SPAlertCollection Alerts { get; private set; }
    }

    /// <summary>A user as a field value, "id;#name".</summary>
    public partial class SPFieldUserValue
    {
        readonly SPWeb web;

        public SPFieldUserValue(SPWeb web, int id, string name)
        {
            this.web = web;
            LookupId = id;
            LookupValue = name;
        }

        public int LookupId { get; private set; }
        public string LookupValue { get; private set; }

        /// <summary>The site collection's user with this ID, or null.</summary>
        public SPUser User { get { return web.Site.Users.Find(u => u.ID == LookupId); } }

        public override string ToString() { return LookupId + ";#" + LookupValue; }
    }

    public partial class SPFieldUserValueCollection : List<SPFieldUserValue>
    {
        /// <summary>Reads "id;#name;#id;#name..."; a pair whose ID is no number is skipped.</summary>
        public SPFieldUserValueCollection(SPWeb web, string fieldValue)
        {
            string[] parts = (fieldValue ?? "").Split(new[] { ";#" }, StringSplitOptions.None);
            int id;
            for (int i = 0; i + 1 < parts.Length; i += 2)
                if (int.TryParse(parts[i], out id))
                    Add(new SPFieldUserValue(web, id, parts[i + 1]));
        }

        public override string ToString() { return string.Join(";#", this.Select(v => v.ToString())); }
    }

    public partial class SPAlertCollection : List<SPAlert>
    {
        internal SPAlertCollection() { }

        /// <summary>A new alert of the user, kept by its Update.</summary>
        public SPAlert Add() { return new SPAlert(this); }
    }

    public partial class SPAlert
    {
        readonly SPAlertCollection alerts;

        internal SPAlert(SPAlertCollection alerts) { this.alerts = alerts; }

        public SPAlertFrequency AlertFrequency { get; set; }
        public SPAlertType AlertType { get; set; }
        public SPListItem Item { get; set; }
        public string Title { get; set; }
        public SPAlertDeliveryChannels DeliveryChannels { get; set; }
        public SPEventType EventType { get; set; }

        /// <summary>Saves the alert: a new one joins its user's alerts.</summary>
        public void Update()
        {
            if (!alerts.Contains(this))
                alerts.Add(this);
        }
    }
}
