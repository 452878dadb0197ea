// Stand-in for SharePoint Server's mobile (SMS) messaging: the web application's SMS account, the
// builder of a message's XML from its recipients and text chunks, and a message service that
// keeps each message XML it is sent (SentMessages) instead of calling an SMS provider.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Administration;

namespace Microsoft.SharePoint.Administration
{
    public partial class SPMobileMessagingAccount
    {
        public SPMobileMessagingAccount(Uri serviceUrl, string userId)
        {
            ServiceUrl = serviceUrl;
            UserId = userId;
        }

        public Uri ServiceUrl { get; private set; }
        public string UserId { get; private set; }

        /// <summary>True when the account names a service and a user.</summary>
        public bool IsValidAccount() { return ServiceUrl != null && !string.IsNullOrEmpty(UserId); }
    }
}

namespace Microsoft.SharePoint.MobileMessage
{
    public partial class SPMobileMessageSmsBuilder
    {
        readonly List<string> recipients = new List<string>();
        readonly List<string> chunks = new List<string>();
        bool open;

        public SPMobileMessageSmsBuilder(SPMobileMessagingAccount account) { }

        /// <summary>Adds the numbers of a semicolon-separated list.</summary>
        public void AddRecipient(string numbers)
        {
            recipients.AddRange(numbers.Split(';').Select(n => n.Trim()).Where(n => n.Length > 0));
        }

        public void StartTextMessage() { open = true; }

        /// <summary>Adds a chunk of text; only chunks between StartTextMessage and EndTextMessage count.</summary>
        public void AddChunk(string text)
        {
            if (open)
                chunks.Add(text);
        }

        public void EndTextMessage() { open = false; }

        public string GetMessageXml()
        {
            XElement message = new XElement("Message", new XElement("Recipients", recipients.Select(r => new XElement("Recipient", r))));
            if (chunks.Count > 0)
                message.Add(new XElement("Content", chunks.Select(c => new XElement("Text", c))));
            return message.ToString();
        }
    }

    public partial class SPMobileMessageWebService
    {
        /// <summary>Every message XML sent through the service, in order.</summary>
        public static readonly List<string> SentMessages = new List<string>();

        public SPMobileMessageWebService(SPMobileMessagingAccount account) { }

        public void SendMessage(string messageXml)
        {
            lock (SentMessages)
                SentMessages.Add(messageXml);
        }
    }
}
