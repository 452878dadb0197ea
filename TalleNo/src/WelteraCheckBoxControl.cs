/*
 * Renders a SharePoint multi-choice field as an editable DevExpress checkbox list, optionally
 * followed by a fill-in checkbox and text box for an entry outside the fixed choices. In edit mode
 * CreateChildControls builds the list from CollectionList and then calls SetFieldControlValue.
 * That method splits the stored item value into entries, ticks each list item whose choice matches
 * an entry, and joins any leftover entries into the fill-in text box. RenderFieldForInput writes
 * these controls into a one-column table with client script hooks. The Value getter reverses the
 * mapping, collecting ticked items and the trimmed fill-in text into a new multi-choice value,
 * while display mode and cached values are left to the base class.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Linq;
using System.Text;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.Administration;
using DevExpress.Web.ASPxEditors;

namespace TalleNo
{
    public class WelteraCheckBoxControl : BaseWelteraChoiceFieldControl
    {
        /// <summary>
        /// Becomes true on the first SetFieldControlValue call, so that call applies even when the
        /// incoming value equals the null that m_value starts with.
        /// </summary>
        private bool m_hasValueSet;
        /// <summary>
        /// Last argument given to SetFieldControlValue, compared by reference to skip repeating the
        /// same assignment.
        /// </summary>
        private object m_value;
        /// <summary>
        /// Created only in edit mode when the field allows fill-in choices, and null otherwise.
        /// </summary>
        private ASPxCheckBox m_fillInCheckBox;

        [SharePointPermission(SecurityAction.Demand, ObjectModel = true)]
        protected override void CreateChildControls()
        {
            // With a cached field value the base class builds the controls, and none of the
            // checkbox list setup below runs.
            if (IsFieldValueCached)
            {
                base.CreateChildControls();
            }
            else
            {
                // The cast throws if Field is another field type; the null check only covers a
                // field that is not set.
                WelteraMultiChoiceField field = (WelteraMultiChoiceField)this.Field;
                if (field != null)
                {
                    if (this.ControlMode == SPControlMode.Display)
                    {
                        base.CreateChildControls();
                    }
                    else
                    {
                        // WelteraEdit must be assigned before base.CreateChildControls so the
                        // base works with this checkbox list; Controls.Clear then drops what the
                        // base added so the list is laid out here.
                        this.WelteraEdit = new ASPxCheckBoxList();
                        base.CreateChildControls();
                        this.Controls.Clear();
                        WelteraCtrl.RepeatLayout = RepeatLayout.Table;
                        // Items are laid out in three table columns, filled down each column
                        // before moving to the next.
                        WelteraCtrl.RepeatColumns = 3;
                        WelteraCtrl.RepeatDirection = RepeatDirection.Vertical;
                        WelteraEdit.ToolTip = field.Title;
                        WelteraEdit.TabIndex = this.TabIndex;
                        WelteraEdit.CssClass = "ms-RadioText";
                        // SetFieldControlValue and Value address Items by the same index as
                        // field.Choices for the first NumberOfChoices entries, so CollectionList
                        // must keep that order.
                        WelteraCtrl.Items.AddRange(CollectionList);
                        if (!string.IsNullOrEmpty(field.ToolTip))
                        {
                            WelteraCtrl.ToolTip = field.ToolTip;
                        }
                        this.Controls.Add(WelteraEdit);
                        if (field.FillInChoice)
                        {
                            // The fill-in label is HTML-encoded for the checkbox text but kept raw
                            // for the tooltip.
                            string fillinText = this.FillInOptionText;
                            m_fillInCheckBox = new ASPxCheckBox
                            {
                                Text = Microsoft.SharePoint.Utilities.SPHttpUtility.HtmlEncode(fillinText),
                                ToolTip = fillinText,
                                TabIndex = this.TabIndex,
                                CssClass = "ms-RadioText"
                            };
                            this.Controls.Add(m_fillInCheckBox);
                            // The fill-in checkbox and text box are added only when FillInChoice
                            // is set, so the checkbox stays null otherwise and every use of it checks
                            // FillInChoice first.
                            this.Controls.Add(this.FillInTextBoxControl);
                        }
                        // This runs last, after the fill-in controls exist, because
                        // SetFieldControlValue may tick the fill-in checkbox and fill its text
                        // box.
                        this.SetFieldControlValue(this.ItemFieldValue);
                    }
                }
            }
        }

        /// <summary>
        /// Typed view of WelteraEdit, valid only after the edit branch of CreateChildControls has
        /// set it to a checkbox list.
        /// </summary>
        private ASPxCheckBoxList WelteraCtrl
        {
            get
            {
                return (ASPxCheckBoxList)this.WelteraEdit;
            }
        }

        [SharePointPermission(SecurityAction.Demand, ObjectModel = true)]
        public override void Focus()
        {
            // Nothing is focused at design time; otherwise the children are built first, and the
            // null check covers a WelteraEdit that was never assigned.
            if (!this.InDesign)
            {
                this.EnsureChildControls();
                if (this.WelteraEdit != null)
                {
                    this.WelteraEdit.Focus();
                }
            }
        }

        protected override void RenderFieldForInput(HtmlTextWriter output)
        {
            // Builds a table whose first row holds the checkbox list; with fill-in enabled, a row
            // for the fill-in checkbox and a row for the indented text box follow.
            SPFieldMultiChoice field = (SPFieldMultiChoice)this.Field;
            if (field != null)
            {
                output.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0");
                output.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "1");
                output.RenderBeginTag(HtmlTextWriterTag.Table);
                output.RenderBeginTag(HtmlTextWriterTag.Tr);
                output.RenderBeginTag(HtmlTextWriterTag.Td);
                this.WelteraCtrl.RenderControl(output);
                output.RenderEndTag();
                output.RenderEndTag();
                if (field.FillInChoice)
                {
                    output.RenderBeginTag(HtmlTextWriterTag.Tr);
                    output.RenderBeginTag(HtmlTextWriterTag.Td);
                    // AddAttribute applies to the next tag written, so this onclick lands on
                    // the fill-in checkbox's markup; the IDs are script-string encoded because they sit inside
                    // quoted JavaScript.
                    output.AddAttribute("onclick", "ChangeFillinTextTabindex('" + SPHttpUtility.EcmaScriptStringLiteralEncode(this.FillInTextBoxControl.ClientID) + "','" + SPHttpUtility.EcmaScriptStringLiteralEncode(this.m_fillInCheckBox.ClientID) + "')", false);
                    m_fillInCheckBox.RenderControl(output);
                    output.RenderEndTag();
                    output.RenderEndTag();
                    output.RenderBeginTag(HtmlTextWriterTag.Tr);
                    output.RenderBeginTag(HtmlTextWriterTag.Td);
                    // Three non-breaking spaces indent the text box under the fill-in checkbox.
                    output.Write("&#160;&#160;&#160;");
                    string setChoiceOption = "SetChoiceOption('" + SPHttpUtility.EcmaScriptStringLiteralEncode(this.m_fillInCheckBox.ClientID) + "')";
                    // Clicking or focusing the text box calls SetChoiceOption with the fill-in checkbox's ID.
                    output.AddAttribute("onclick", setChoiceOption, false);
                    output.AddAttribute("onfocus", setChoiceOption, false);
                    this.FillInTextBoxControl.RenderControl(output);
                    output.RenderEndTag();
                    output.RenderEndTag();
                }
                // Closes the table opened above; the validation message is written after it,
                // outside the table.
                output.RenderEndTag();
                this.RenderValidationMessage(output);
            }
        }

        protected override void SetFieldControlValue(object value)
        {
            // This is a reference comparison, so a different object with equal contents still
            // triggers a full refresh.
            if (this.m_value != value || !this.m_hasValueSet)
            {
                this.m_value = value;
                this.m_hasValueSet = true;
                SPFieldMultiChoice field = this.Field as SPFieldMultiChoice;
                if (field != null)
                {
                    SPFieldMultiChoiceValue choiceValue;
                    // Entries are read from ItemFieldValue: null becomes an empty value, a string
                    // is parsed as SharePoint's delimited multi-choice text, an existing
                    // multi-choice value is used as is, and any other type throws.
                    if (this.ItemFieldValue == null)
                    {
                        choiceValue = new SPFieldMultiChoiceValue();
                    }
                    else if (this.ItemFieldValue is string)
                    {
                        choiceValue = new SPFieldMultiChoiceValue((string)this.ItemFieldValue);
                    }
                    else
                    {
                        if (!(this.ItemFieldValue is SPFieldMultiChoiceValue))
                        {
                            throw new ArgumentException();
                        }
                        choiceValue = (SPFieldMultiChoiceValue)this.ItemFieldValue;
                    }
                    // Entries are copied into a list so matched ones can be removed; whatever
                    // remains after the choice loop lies outside the configured choices.
                    ArrayList list = new ArrayList();
                    int index = 0;
                    while (index < choiceValue.Count)
                    {
                        list.Add(choiceValue[index]);
                        index++;
                    }
                    index = 0;
                    // For example, with choices A, B, C and stored entries B and X, item 1 is
                    // ticked and B is removed, leaving X for the fill-in box.
                    while (index < this.NumberOfChoices)
                    {
                        string strChoice = field.Choices[index];
                        for (int j = 0; j < list.Count; j++)
                        {
                            if (strChoice == ((string) list[j]))
                            {
                                this.WelteraCtrl.Items[index].Selected = true;
                                list.Remove(strChoice);
                            }
                        }
                        index++;
                    }
                    if (field.FillInChoice)
                    {
                        string selectedChoice = this.FillInOptionText;
                        // Leftover entries are joined with SPFieldMultiChoiceValue.Delimiter into
                        // one text, for example X, the delimiter, then Y, and the fill-in checkbox
                        // is ticked.
                        if (list.Count > 0)
                        {
                            StringBuilder builder = new StringBuilder(255);
                            index = 0;
                            while (index < list.Count)
                            {
                                if (index > 0)
                                {
                                    builder.Append(Microsoft.SharePoint.SPFieldMultiChoiceValue.Delimiter);
                                }
                                builder.Append(list[index]);
                                index++;
                            }
                            this.m_fillInCheckBox.Checked = true;
                            // TabIndex 0 puts the text box into the normal tab order once it holds
                            // a value.
                            this.FillInTextBoxControl.TabIndex = 0;
                            this.FillInTextBoxControl.Text = builder.ToString();
                        }
                    }
                }
            }
        }

        public override object Value
        {
            get
            {
                // Children are built first so the list and fill-in controls exist before they are
                // read.
                this.EnsureChildControls();
                if (this.ControlMode == SPControlMode.Display)
                {
                    // In display mode the stored value is returned unchanged and the list is not
                    // consulted.
                    return this.ItemFieldValue;
                }
                SPFieldMultiChoice field = (SPFieldMultiChoice)this.Field;
                if (field == null)
                {
                    return null;
                }
                // A fresh value is built from the UI on every read; item text is HTML-decoded, so
                // a character shown as an entity is saved as the plain character.
                SPFieldMultiChoiceValue choiceValue = new SPFieldMultiChoiceValue();
                for (int i = 0; i < this.NumberOfChoices; i++)
                {
                    if (this.WelteraCtrl.Items[i].Selected)
                    {
                        choiceValue.Add(SPHttpUtility.HtmlDecode(this.WelteraCtrl.Items[i].Text));
                    }
                }
                // The fill-in entry is appended after the ticked choices, trimmed of surrounding
                // whitespace.
                if (field.FillInChoice && this.m_fillInCheckBox.Checked)
                {
                    choiceValue.Add(this.FillInTextBoxControl.Text.Trim());
                }
                return choiceValue;
            }
            set
            {
                // Children are ensured so SetFieldControlValue can reach the list items and
                // fill-in controls.
                this.EnsureChildControls();
                this.SetFieldControlValue(value);
            }
        }


    }
}
