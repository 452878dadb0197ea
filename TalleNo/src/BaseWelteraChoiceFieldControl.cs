/*
 * Provides an abstract base for DevExpress-based choice field controls: it builds the list items
 * for a multi-choice field, validates the entered value and lazily creates helper controls.
 * GetWelteraChoices turns the field's Choices into list items, passing each text through DoTrans
 * and, when the field has Mappings, taking the value from the mapped entry at the same index.
 * CollectionList caches that list in m_Collection after the first read. Validate only runs outside
 * display mode; it applies the required rule and, for document libraries, a 255-character limit.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Web;
using System.Web.UI;
using System.Security.Permissions;
using System.Text;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxEditors;

namespace TalleNo
{
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [SharePointPermission(SecurityAction.InheritanceDemand, ObjectModel = true)]
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
    public abstract class BaseWelteraChoiceFieldControl : BaseWelteraFieldControl
    {
        private string m_fillInOptionText;
        /// <summary>
        /// -1 marks the count as not yet read; NumberOfChoices fills it from the field on first
        /// use.
        /// </summary>
        private int m_numberOfChoices = -1;
        private ASPxTextBox m_fillInTextBoxControl;
        /// <summary>
        /// Cache behind CollectionList; it is null until first read, and it is protected so
        /// subclasses can set it or reset it to null.
        /// </summary>
        protected ListEditItemCollection m_Collection;
        WelteraExtensions welteraExt = new WelteraExtensions();

        protected BaseWelteraChoiceFieldControl()
        {
        }


        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
        }


        [SharePointPermission(SecurityAction.Demand, ObjectModel = true)]
        public override void Validate()
        {
            // Checks run only outside display mode, and only while no earlier check has marked the
            // control invalid.
            if (base.ControlMode != SPControlMode.Display && base.IsValid)
            {
                base.Validate();
                if (this.WelteraEdit != null && base.Field.Required)
                {
                    // With a DevExpress editor in place, the required rule also goes through
                    // Validate_SelectRule; the field must implement IChoiceField here, or the cast
                    // throws.
                    this.Validate_SelectRule(((IChoiceField)this.Field).ToolTip);
                }
                if (base.Field.Required)
                {
                    // A null value, or one whose text is empty, fails a required field; the return
                    // skips the length check below.
                    if (this.Value == null || this.Value.ToString().Length == 0)
                    {
                        base.ErrorMessage = SPResource.GetString("MissingRequiredField");
                        base.IsValid = false;
                        return;
                    }
                }
                // In document libraries the text is capped at 255 characters, so a 300-character
                // value gets the InputLengthGreaterThanMaxLength message and marks the control
                // invalid.
                if (base.List != null && base.List.BaseType == SPBaseType.DocumentLibrary)
                {
                    if (this.Value != null && this.Value.ToString().Length > 255)
                    {
                        base.ErrorMessage = SPResource.GetString("InputLengthGreaterThanMaxLength", new object[] { 255 });
                        base.IsValid = false;
                    }
                }
            }
        }


        protected virtual string FillInOptionText
        {
            get
            {
                // An unset or empty text falls back to the SharePoint resource string, and that
                // string is then kept in the field.
                if (this.m_fillInOptionText == null || this.m_fillInOptionText.Length == 0)
                {
                    this.m_fillInOptionText = SPResource.GetString("ChoiceFieldFillInChoiceText");
                }
                return this.m_fillInOptionText;
            }
            set
            {
                this.m_fillInOptionText = value;
            }
        }

        protected ASPxTextBox FillInTextBoxControl
        {
            get
            {
                // Built once, and only when a field is bound, so the getter returns null before
                // that; its 255 limit matches the library limit in Validate.
                if (this.m_fillInTextBoxControl == null && base.Field != null)
                {
                    this.m_fillInTextBoxControl = new ASPxTextBox();
                    this.m_fillInTextBoxControl.MaxLength = 255;
                    this.m_fillInTextBoxControl.TabIndex = -1;
                    this.m_fillInTextBoxControl.ToolTip = SPResource.GetString("FillInOptionTextTooltip", new object[] { base.Field.Title, FillInOptionText });
                    if (!string.IsNullOrEmpty(base.Field.IMEMode))
                    {
                        this.m_fillInTextBoxControl.Style.Add("ime-mode", base.Field.IMEMode);
                    }
                }
                return this.m_fillInTextBoxControl;
            }
        }

        protected int NumberOfChoices
        {
            get
            {
                // A negative value means the count has not been read; if no field is bound, the
                // cast gives null, the count stays -1, and it is read again on the next call.
                if (this.m_numberOfChoices < 0)
                {
                    SPFieldMultiChoice field = (SPFieldMultiChoice)base.Field;
                    if (field != null)
                    {
                        this.m_numberOfChoices = field.Choices.Count;
                    }
                }
                return this.m_numberOfChoices;
            }
        }

        protected ListEditItemCollection GetWelteraChoices()
        {
            
            // The cast requires a multi-choice field; any other field type makes it throw.
            SPFieldMultiChoice field = (SPFieldMultiChoice)base.Field;
            ListEditItemCollection coll = new ListEditItemCollection();
            StringCollection mapping = null;
            string mappings = field.Mappings;
            if (!string.IsNullOrEmpty(mappings))
            {
                mapping = welteraExt.GetMappedValue(mappings, field.Choices);
            }
            string text = "", value="";
            // Blank choices are skipped, but i still counts them, so mapping[i] pairs by position
            // in Choices, not by position among the added items. With Choices {"A", " ", "B"} and
            // a mapping of {"1", "2", "3"}, the result is A→1 and B→3.
            for (int i = 0; i < field.Choices.Count; i++)
            {
                text = field.Choices[i].ToString().Trim();
                if (!string.IsNullOrEmpty(text))
                {
                    text = welteraExt.DoTrans(text);
                    // If the mapping has fewer entries than there are choices, the remaining items
                    // use their translated text as the value.
                    if (mapping != null && mapping.Count > i)
                    {
                        value = mapping[i];
                    }
                    else
                    {
                        value = text;
                    }
                    // Only the display text is HTML-encoded; the value is stored as it is.
                    coll.Add(SPHttpUtility.HtmlEncode(text), value);
                }
            }
            return coll;
        }

        /// <summary>
        /// Splits on '\n' and trims each line, which also drops the '\r' of CRLF endings; non-empty
        /// lines become text-only items, and a null or empty input gives an empty collection.
        /// </summary>
        private ListEditItemCollection strToListItem(string value)
        {
            ListEditItemCollection coll = new ListEditItemCollection();
            if (string.IsNullOrEmpty(value)) return coll;
            string[] arrTexts = value.Split('\n');
            for (int i = 0; i < arrTexts.Length; i++)
            {
                arrTexts[i] = arrTexts[i].Trim();
                if (!string.IsNullOrEmpty(arrTexts[i]))
                {
                    coll.Add(arrTexts[i]);
                }
            }
            return coll;
        }

        protected ListEditItemCollection CollectionList
        {
            get
            {
                // The choices are built once; later changes to the field reach the list only if
                // m_Collection is set back to null.
                if (this.m_Collection == null)
                {
                    m_Collection = GetWelteraChoices();
                }
                return m_Collection;
            }
        }

    }
}
