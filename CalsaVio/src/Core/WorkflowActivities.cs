using System;
using System.Collections.Generic;

using Microsoft.SharePoint;
using System.Globalization;
using Microsoft.SharePoint.Utilities;
using System.Web;
using System.Text;
using Microsoft.SharePoint.MobileMessage;
using System.Web.Security;
using Microsoft.SharePoint.Administration;

namespace CalsaVio.Core
{
    /// <summary>
    /// Static helpers would do; instances keep no state beyond the two fixed list titles, which
    /// must match lists present on the target web.
    /// </summary>
    public class WorkflowActivities
    {
        String taskListName = "Workflow Tasks";
        String notificationListName = "NotifyList";

        /// <summary>
        /// add notification item to notificaion list
        /// </summary>
        /// <param name="web">SPWeb</param>
        /// <param name="title">notification title</param>
        /// <param name="data">notification body</param>
        /// <param name="users">target users</param>
        /// <param name="link">base url</param>
        /// <param name="category">notification category</param>
        /// <param name="expired">expired date</param>
        /// <param name="image">image url</param>
        /// <param name="readStatus">read or not</param>
        public void addItemToNotificationList(SPWeb web, String title, String data, SPFieldUserValueCollection users, String link, String category, DateTime expired, String image, Boolean readStatus)
        {
            // Any failure, including a missing list (TryGetList returns null), is swallowed, so
            // callers cannot tell whether the notification was stored.
            try
            {
                SPList notificationList = web.Lists.TryGetList(notificationListName);
                SPListItem item = notificationList.Items.Add();

                item["Title"] = title;
                item["data"] = data;
                item["user"] = users;
                item["link"] = link;
                item["category"] = category;
                item["expired"] = expired;
                item["image"] = image;
                item["read_status"] = readStatus;

                // Nothing is written until Update; the item keys must match internal field names
                // of the notification list.
                item.Update();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// add notification item to notificaion list
        /// </summary>
        /// <param name="web">SPWeb</param>
        /// <param name="title">notification title</param>
        /// <param name="data">notification body</param>
        /// <param name="user">target users in lookup format, "id;#name", several joined by ";#"</param>
        /// <param name="link">base url</param>
        /// <param name="category">notification category</param>
        /// <param name="expired">expired date</param>
        /// <param name="image">image url</param>
        /// <param name="readStatus">read or not</param>
        public void addItemToNotificationList(SPWeb web, String title, String data, String user, String link, String category, DateTime expired, String image, Boolean readStatus)
        {
            // The string is parsed as the usual "id;#name" lookup format, so a plain login name
            // may not resolve to a user.
            SPFieldUserValueCollection users = new SPFieldUserValueCollection(web, user);
            addItemToNotificationList(web, title, data, users, link, category, expired, image, readStatus);
        }

        public void sendMail(SPWeb web, String to, String subject, String body)
        {
            // The two flags are HTML-encoding on and HTML body off, so the body goes out as plain
            // text.
            SPUtility.SendEmail(web, true, false, to, subject, body);
        }

        public void setAlertToListItem(SPListItem item, SPUser user, String title)
        {
            SPAlert newAlert = user.Alerts.Add();

            newAlert.AlertFrequency = SPAlertFrequency.Immediate;
            newAlert.AlertType = SPAlertType.Item;
            newAlert.Item = item;
            newAlert.Title = title;
            // Delivery is by text message only, so the user needs a mobile number and the web
            // application an SMS account.
            newAlert.DeliveryChannels = SPAlertDeliveryChannels.Sms;

            // Every change kind on the item raises the alert, each sent at once.
            newAlert.EventType = SPEventType.All;

            newAlert.Update();
        }

        public void createTask(SPWeb web, String title, SPFieldUserValueCollection users, DateTime startDate, DateTime dueDate, String description)
        {
            try
            {
                // A missing task list makes this throw, and the catch hides it.
                SPList taskList = web.Lists.TryGetList(taskListName);
                SPListItem item = taskList.Items.Add();

                item["Title"] = title;
                item["AssignedTo"] = users;
                item["StartDate"] = startDate;
                item["DueDate"] = dueDate;
                item["Description"] = description;

                item.Update();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// the function of sending SMS
        /// </summary>
        /// <param name="site">Site object of the site collection where the SMS is to be sent</param>
        /// <param name="recipients">Targeted recipients, each number must be separated by a semi-column</param>
        /// <param name="message">Text message to be sent</param>
        public void sendMessage(SPSite site, string recipients, string message)
        {
            try
            {
                SPWebApplication webApp = site.WebApplication;
                SPMobileMessagingAccount smsAccount = webApp.OutboundSmsServiceAccount;
                // Failing here skips sending; the catch below silently eats this SPException, and
                // other exception types still reach the caller.
                if (smsAccount == null || !smsAccount.IsValidAccount())
                {
                    throw new SPException("The account is invalid.");
                }
                // Instantiate SPMobileMessageWebService with configured SMS account
                SPMobileMessageWebService wsMessageService = new SPMobileMessageWebService(smsAccount);
                // Instantiate SPMobileMessageSmsBuilder with configured SMS account
                SPMobileMessageSmsBuilder msb = new SPMobileMessageSmsBuilder(smsAccount);
                msb.AddRecipient(recipients);

                // Chunks must sit between StartTextMessage and EndTextMessage, or GetMessageXml
                // yields no message body.
                msb.StartTextMessage();
                // Split a long message into separate chunks
                List<System.Text.StringBuilder> sbl = SplitLongMessage(message);
                foreach (StringBuilder sb in sbl)
                {
                    msb.AddChunk(sb.ToString());
                }
                msb.EndTextMessage();
                // GetMessageXml method to retrieve the message entity XML 
                string messageXml = msb.GetMessageXml();
                // This will send the XML to the service
                wsMessageService.SendMessage(messageXml);
            }
            catch (SPException)
            {
            }
        }


        /// <summary>
        /// service only allows messages of maximum 132 chars, the following code could split the message up into bits of that maximum size
        /// </summary>
        /// <param name="message"></param>
        /// <returns>list of message bits</returns>
        public static List<StringBuilder> SplitLongMessage(string message)
        {
            // Split(null) breaks on any whitespace; runs of spaces give empty words, each still
            // adding a trailing space.
            string[] words = message.Split(null);
            // messages split into chunks not larger than 132 chars
            List<StringBuilder> messages = new List<StringBuilder>();
            // start with empty message chunk
            StringBuilder sbCurrent = new StringBuilder(132);
            // iterate the words
            foreach (string s in words)
            {
                // add the word to current chunk if it still fits in 132 chars, with its space
                if (s.Length + sbCurrent.Length < 132)
                {
                    sbCurrent.Append(s + " ");
                }
                // add chunk to list and start new
                else
                {
                    // A copy is stored because sbCurrent is cleared and reused right after; an
                    // empty first chunk is stored when the first word alone exceeds 132.
                    messages.Add(new StringBuilder(sbCurrent.ToString()));
                    sbCurrent.Remove(0, sbCurrent.Length);
                    sbCurrent.Append(s + " ");
                }
            }
            // add any remaining
            if (sbCurrent.Length > 0)
            {
                // No copy needed here since sbCurrent is not touched again; an empty message still
                // yields one chunk holding a single space.
                messages.Add(sbCurrent);
            }
            return messages;
        }

        public void addFieldToList(Guid siteId, String listName)
        {
            try
            {
                // Field display names come from the resource file in the current thread culture,
                // so running under another culture looks for differently named fields and may add
                // duplicates.
                String statusFieldName = SPUtility.GetLocalizedString("$Resources:Status", "Azuworkflows", (uint)CultureInfo.CurrentCulture.LCID);
                String dueDateFieldName = SPUtility.GetLocalizedString("$Resources:DueDate", "Azuworkflows", (uint)CultureInfo.CurrentCulture.LCID);

                using (SPSite site = new SPSite(siteId))
                {
                    
                    // OpenWeb allocates a web that must be disposed; on an exception before the
                    // Dispose at the end it is left open.
                    SPWeb web = site.OpenWeb();
                    web.AllowUnsafeUpdates = true;
                    SPList list = web.Lists.TryGetList(listName);

                    // ContainsField checks the display name, which here is the localized one.
                    if (!list.Fields.ContainsField(statusFieldName))
                    {
                        SPFieldChoice statusField = (SPFieldChoice)list.Fields.CreateNewField(SPFieldType.Choice.ToString(), statusFieldName);
                        list.Fields.Add(statusField);
                        list.Update();
                        // Refetched from the list because the instance passed to Add is not the
                        // one bound to the stored field.
                        SPFieldChoice fcStatus = (SPFieldChoice)list.Fields[statusFieldName];
                        string[] statusValues = { SPUtility.GetLocalizedString("$Resources:Pending", "Azuworkflows", (uint)CultureInfo.CurrentCulture.LCID), SPUtility.GetLocalizedString("$Resources:Approved", "Azuworkflows", (uint)CultureInfo.CurrentCulture.LCID), SPUtility.GetLocalizedString("$Resources:Rejected", "Azuworkflows", (uint)CultureInfo.CurrentCulture.LCID), SPUtility.GetLocalizedString("$Resources:Completed", "Azuworkflows", (uint)CultureInfo.CurrentCulture.LCID) };

                        fcStatus.Choices.AddRange(statusValues);
                        // The first choice, "Pending", becomes the default for new items.
                        fcStatus.DefaultValue = statusValues[0];
                        // Changing StaticName after creation leaves the internal name set from the
                        // display name.
                        fcStatus.StaticName = "Status";
                        fcStatus.ShowInNewForm = false;

                        fcStatus.Update();
                    }

                    if (!list.Fields.ContainsField(dueDateFieldName))
                    {
                        SPFieldDateTime exactDateField = (SPFieldDateTime)list.Fields.CreateNewField(SPFieldType.DateTime.ToString(), dueDateFieldName);
                        list.Fields.Add(exactDateField);
                        list.Update();

                        SPFieldDateTime dtDueDate = (SPFieldDateTime)list.Fields[dueDateFieldName];
                        dtDueDate.StaticName = "ExactDate";
                        dtDueDate.Required = true;

                        // set the default to tomorrow
                        dtDueDate.DefaultFormula = "=[Today]+1";
                        dtDueDate.Update();
                    }

                    list.Update();
                    web.AllowUnsafeUpdates = false;
                    web.Dispose();
                }
            }
            catch (Exception)
            {
            }
        }

        public String getUserInfo(SPWeb web, SPFieldUserValue user, String fieldName)
        {
            try
            {
                SPList usersInfoList = web.SiteUserInfoList;
                // Any failure, such as a null user, missing entry or empty field, returns null.
                SPListItem item = usersInfoList.GetItemById(user.User.ID);
                return item[fieldName].ToString();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public SPListItem getWorkflowConfiguration(SPWeb web, String listName)
        {
            try
            {
                SPList workflowConfigList = web.Lists[WorkflowConfig.configurationList];
                SPQuery query = new SPQuery();

                // Escape keeps markup in list names from breaking the CAML; the value type string
                // goes to the query as written.
                query.Query = "<Where><Eq><FieldRef Name='ListName'/><Value Type='WelteraChoice'>"+System.Security.SecurityElement.Escape(listName)+"</Value></Eq></Where>";

                SPListItemCollection items = workflowConfigList.GetItems(query);
                // should be only 1 item
                return items[0];
            }
            catch (Exception)
            {
                return null;
            }
        }

    }
}
