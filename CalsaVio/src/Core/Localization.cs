/*
 * Resolves "$Resources:" strings through SPUtility.GetLocalizedString and writes the results back
 * into the text properties of web controls. The Trans overloads all end in the three-argument one;
 * the two-argument forms only pick a language (the current web's, else 1033) or split a file name
 * out of the string. Translate walks a list, a control or a control collection and hands each
 * control to setControl, which knows which properties of each control type hold text. Text that is
 * not a resource reference, or whose lookup throws, is left as it was.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Web.UI;
using Microsoft.SharePoint.WebControls;

namespace CalsaVio.Core
{
    public class Localization
    {
        public string defaultResFile = "";
        public Localization()
        {
        }

        /// <summary>
        /// SPContext.Current must be set because it is dereferenced here; only its Web may be null,
        /// which gives 1033.
        /// </summary>
        public string Trans(string source, string defaultResourceFile)
        {
            uint lang = 1033;
            if (SPContext.Current.Web != null)
                lang = SPContext.Current.Web.Language;
            return Trans(source, defaultResourceFile, lang);
        }
        /// <summary>
        /// Takes one string that carries both the file and the key. For example,
        /// "$Resources:WELTERA.Menu,about" becomes file "WELTERA.Menu" and key
        /// "$Resources:about". Null or empty input gives an empty string, and text with no prefix
        /// or no comma comes back unchanged.
        /// </summary>
        public string Trans(string sourceWithFile, uint lang)
        {
            if (string.IsNullOrEmpty(sourceWithFile))
                return string.Empty;

            // The prefix test ignores case and leading blanks, and a comma is required, so
            // "$Resources:about" with no file comes back unchanged. Everything after the first ':'
            // is kept.
            if (sourceWithFile.Trim().ToLower().StartsWith("$Resources:".ToLower()) && sourceWithFile.Contains(','))
                sourceWithFile = sourceWithFile.Substring(sourceWithFile.IndexOf(':') + 1);
            else
                return sourceWithFile;

            // Splitting into at most two parts keeps any later commas in the key: "A,b,c" gives
            // file "A" and key "b,c".
            string[] fileAndKey = sourceWithFile.Split(new char[] { ',' }, 2);

            return Trans("$Resources:" + fileAndKey[1], fileAndKey[0], lang); 


        }

        public string Trans(string source, string defaultResourceFile, uint lang)
        {
          
            // text keeps the untouched input. It is returned when the string is not a resource
            // reference or when the lookup throws.
            string text = source;
            


            // A lowercase prefix is rewritten to "$Resources:" so the case-sensitive test below
            // and GetLocalizedString see the canonical form. Other mixes such as "$RESOURCES:" are
            // not rewritten and come back unchanged. source must not be null, since Trim runs
            // before any check.
            if (source.Trim().StartsWith("$Resources:".ToLower()))
                source = source.Replace("$Resources:".ToLower(), "$Resources:");
            if (!source.Trim().StartsWith("$Resources:"))
                return text;

            // An inline file name containing "WELTERA." overrides defaultResourceFile. For
            // example, "$Resources:WELTERA.Menu,about" looks up "$Resources:about" in
            // "WELTERA.Menu".
            if (source.Contains("WELTERA.") && source.Contains(","))
            {
                defaultResourceFile = source.Substring(0, source.IndexOf(",")).Replace("$Resources:", "").Trim();
                source = "$Resources:" + source.Substring(source.IndexOf(",") + 1);
            }

            // Any exception from the lookup is swallowed and the original text is returned.
            try
            {
                text = SPUtility.GetLocalizedString(source, defaultResourceFile, lang);
            }
            catch
            {
            }

            return text;
        }
        /// <summary>
        /// Visits only the listed controls themselves, not their children; a null list does
        /// nothing.
        /// </summary>
        public void Translate(List<Control> ctrl, string defaultResourceFile)
        {
            if (ctrl == null)
                return;
            for (int i = 0; i < ctrl.Count; i++)
                setControl(ctrl[i], defaultResourceFile);
        }
        /// <summary>
        /// Handles two shapes. A Control with no children is left alone entirely, while one with
        /// children is translated together with its direct children, one level deep. A
        /// ControlCollection is walked recursively through every descendant that has children.
        /// </summary>
        public void Translate(object InControl, string defaultResourceFile)
        {

            if (InControl is Control)
            {
                Control ctrl = InControl as Control;
                if (InControl == null || !ctrl.HasControls()) return;
                if (ctrl != null)
                    setControl(ctrl, defaultResourceFile);
                for (int i = 0; i < ctrl.Controls.Count; i++)
                {
                    if (ctrl.Controls[i] != null)
                        setControl(ctrl.Controls[i], defaultResourceFile);
                }


            }
            else if (InControl is ControlCollection)
            {
                ControlCollection ctrl = InControl as ControlCollection;
                for (int i = 0; i < ctrl.Count; i++)
                {
                    if (ctrl[i] != null)
                        setControl(ctrl[i], defaultResourceFile);
                    if (ctrl[i].HasControls())
                        Translate(ctrl[i].Controls, defaultResourceFile);
                    else if (ctrl[i] is System.Web.UI.MasterPage)
                        Translate(ctrl[i].Controls, defaultResourceFile);

                }
            }

        }
        
        /// <summary>
        /// The first matching type wins, so the order of the tests decides which properties are
        /// set; for example ImageButton, a subclass of Image, gets ToolTip and AlternateText. Each
        /// property goes through the two-argument Trans and so uses the current web's language.
        /// Controls of any other type are not changed.
        /// </summary>
        protected void setControl(Control ctrl, string defaultResourceFile)
        {
            if (ctrl is System.Web.UI.WebControls.Literal)
                ((System.Web.UI.WebControls.Literal)ctrl).Text = Trans(((System.Web.UI.WebControls.Literal)ctrl).Text, defaultResourceFile);
            else if (ctrl is System.Web.UI.WebControls.Label)
                ((System.Web.UI.WebControls.Label)ctrl).Text = Trans(((System.Web.UI.WebControls.Label)ctrl).Text, defaultResourceFile);
            else if (ctrl is Microsoft.SharePoint.WebControls.FormattedString)
                ((Microsoft.SharePoint.WebControls.FormattedString)ctrl).FormatText = Trans(((Microsoft.SharePoint.WebControls.FormattedString)ctrl).FormatText, defaultResourceFile);
            else if (ctrl is System.Web.UI.WebControls.HyperLink)
            {
                ((System.Web.UI.WebControls.HyperLink)ctrl).ToolTip = Trans(((System.Web.UI.WebControls.HyperLink)ctrl).ToolTip, defaultResourceFile);
                ((System.Web.UI.WebControls.HyperLink)ctrl).Text = Trans(((System.Web.UI.WebControls.HyperLink)ctrl).Text, defaultResourceFile);
            }
            else if (ctrl is System.Web.UI.WebControls.Image)
            {
                ((System.Web.UI.WebControls.Image)ctrl).ToolTip = Trans(((System.Web.UI.WebControls.Image)ctrl).ToolTip, defaultResourceFile);
                ((System.Web.UI.WebControls.Image)ctrl).AlternateText = Trans(((System.Web.UI.WebControls.Image)ctrl).AlternateText, defaultResourceFile);
            }
            else if (ctrl is System.Web.UI.WebControls.Button)
                ((System.Web.UI.WebControls.Button)ctrl).Text = Trans(((System.Web.UI.WebControls.Button)ctrl).Text, defaultResourceFile);
            else if (ctrl is System.Web.UI.WebControls.LinkButton)
                ((System.Web.UI.WebControls.LinkButton)ctrl).Text = Trans(((System.Web.UI.WebControls.LinkButton)ctrl).Text, defaultResourceFile);
            else if (ctrl is Microsoft.SharePoint.WebControls.InputFormSection)
            {
                ((Microsoft.SharePoint.WebControls.InputFormSection)ctrl).Title = Trans(((Microsoft.SharePoint.WebControls.InputFormSection)ctrl).Title, defaultResourceFile);
                ((Microsoft.SharePoint.WebControls.InputFormSection)ctrl).Description = Trans(((Microsoft.SharePoint.WebControls.InputFormSection)ctrl).Description, defaultResourceFile);
            }
            else if (ctrl is Microsoft.SharePoint.WebControls.InputFormControl)
                ((Microsoft.SharePoint.WebControls.InputFormControl)ctrl).LabelText = Trans(((Microsoft.SharePoint.WebControls.InputFormControl)ctrl).LabelText, defaultResourceFile);
            else if (ctrl is Microsoft.SharePoint.WebControls.MenuItemTemplate)
            {
                ((Microsoft.SharePoint.WebControls.MenuItemTemplate)ctrl).Text = Trans(((Microsoft.SharePoint.WebControls.MenuItemTemplate)ctrl).Text, defaultResourceFile);
                ((Microsoft.SharePoint.WebControls.MenuItemTemplate)ctrl).Description = Trans(((Microsoft.SharePoint.WebControls.MenuItemTemplate)ctrl).Description, defaultResourceFile);
            }
            else if (ctrl is Microsoft.SharePoint.WebControls.SubMenuTemplate)
            {
                ((Microsoft.SharePoint.WebControls.SubMenuTemplate)ctrl).Text = Trans(((Microsoft.SharePoint.WebControls.SubMenuTemplate)ctrl).Text, defaultResourceFile);
                ((Microsoft.SharePoint.WebControls.SubMenuTemplate)ctrl).Description = Trans(((Microsoft.SharePoint.WebControls.SubMenuTemplate)ctrl).Description, defaultResourceFile);
            }

            else if (ctrl is System.Web.UI.WebControls.RadioButtonList)
            {
                // Each item's Text is translated on its own; item values stay as they are.
                System.Web.UI.WebControls.RadioButtonList rb = ctrl as System.Web.UI.WebControls.RadioButtonList;
                for (int i = 0; i < rb.Items.Count; i++)
                    rb.Items[i].Text = Trans(rb.Items[i].Text, defaultResourceFile);

            }
        }
    }
}
