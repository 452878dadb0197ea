using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

// The served example site changes the farm and the registry that in-process tests use too.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// A browser-like client of the served example site (example/start): GET a page, then post
    /// its form back with its hidden fields and the fields a user fills in.
    /// </summary>
    public class Site
    {
        public static readonly string Url = Environment.GetEnvironmentVariable("SHAREPOINT_URL") ?? "http://127.0.0.1:8080/";
        readonly HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Url) };
        public string Html { get; private set; }
        string path;

        public string Get(string path)
        {
            this.path = path;
            return Html = client.GetStringAsync(path).Result;
        }

        /// <summary>Posts the last page's form as a browser would, with fields set over what it shows (and more values of a name, as several checked boxes give).</summary>
        public string Post(IDictionary<string, string> fields, params KeyValuePair<string, string>[] more)
        {
            var form = new Dictionary<string, string>();
            foreach (Match m in Regex.Matches(Html, "<input[^>]*>"))
            {
                string type = Attr(m.Value, "type") ?? "text";
                string name = Attr(m.Value, "name");
                bool on = type != "checkbox" && type != "radio" || m.Value.Contains("checked");
                if (name != null && type != "submit" && type != "button" && on)
                    form[name] = WebUtility.HtmlDecode(Attr(m.Value, "value") ?? (type == "checkbox" ? "on" : ""));
            }
            foreach (Match m in Regex.Matches(Html, "<textarea[^>]*>([^<]*)</textarea>"))
                form[Attr(m.Value, "name")] = WebUtility.HtmlDecode(m.Groups[1].Value);
            foreach (Match m in Regex.Matches(Html, "<select[^>]*>(.*?)</select>", RegexOptions.Singleline))
            {
                Match option = Regex.Match(m.Groups[1].Value, "<option[^>]*selected[^>]*>");
                if (option.Success)
                    form[Attr(m.Value, "name")] = WebUtility.HtmlDecode(Attr(option.Value, "value"));
            }
            foreach (var f in fields)
                form[f.Key] = f.Value;
            string action = WebUtility.HtmlDecode(Attr(Regex.Match(Html, "<form[^>]*>").Value, "action") ?? path);
            var response = client.PostAsync(new Uri(new Uri(client.BaseAddress, path), action), new FormUrlEncodedContent(form.Concat(more))).Result;
            path = response.RequestMessage.RequestUri.PathAndQuery;
            return Html = response.Content.ReadAsStringAsync().Result;
        }

        public static string Attr(string tag, string name)
        {
            Match m = Regex.Match(tag, "\\s" + name + "=\"([^\"]*)\"");
            return m.Success ? m.Groups[1].Value : null;
        }

        /// <summary>The name of the input whose id ends with idEnd.</summary>
        public string InputName(string idEnd)
        {
            return Attr(Input(idEnd), "name");
        }

        string Input(string idEnd)
        {
            Match m = Regex.Match(Html, "<input[^>]*id=\"[^\"]*" + idEnd + "\"[^>]*>");
            Assert.True(m.Success, "no input " + idEnd);
            return m.Value;
        }

        /// <summary>The value attribute of the input whose id ends with idEnd.</summary>
        public string InputValue(string idEnd)
        {
            return WebUtility.HtmlDecode(Attr(Input(idEnd), "value") ?? "");
        }
    }
}
