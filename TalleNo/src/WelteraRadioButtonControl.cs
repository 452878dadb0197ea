/*
 * Renders a SharePoint single-choice field as an editable DevExpress radio button list with an
 * optional fill-in radio button and text box, and records which field a multi-page form should
 * show next. In edit mode CreateChildControls builds the list from CollectionList and then calls
 * SetFieldControlValue, which clears the selection and selects the choice equal to the value or,
 * failing that, puts the value in the fill-in text box. RenderFieldForInput writes the controls
 * into a one-column table with client script hooks. The Value getter returns the first selected
 * choice or the trimmed fill-in text, and SetFirstFieldForNextPage maps that same selection to a
 * jump target in ContextNextFieldName.
 */
using System;
using System.Collections.Generic;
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
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal), AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal), SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true), SharePointPermission(SecurityAction.InheritanceDemand, ObjectModel = true)]
    public class WelteraRadioButtonControl : BaseWelteraChoiceFieldControl
    {
        /// <summary>
        /// Becomes true on the first SetFieldControlValue call, so that call runs even for a null
        /// value.
        /// </summary>
        private bool m_hasValueSet;
        /// <summary>
        /// Last argument given to SetFieldControlValue, compared by reference to skip repeated
        /// assignments.
        /// </summary>
        private object m_value;
        /// <summary>
        /// Exists only in edit mode when the field allows fill-in, and null otherwise.
        /// </summary>
        private ASPxRadioButton m_fillInButton;
       

        [SharePointPermission(SecurityAction.Demand, ObjectModel=true)]
        protected override void CreateChildControls()
        {
            // With a cached field value the base class builds the controls, and the radio list
            // setup is skipped.
            if (IsFieldValueCached)
            {
                base.CreateChildControls();
            }
            else
            {
                // The cast throws for a field that is not a WelteraChoiceField; the null check
                // only covers an unset field.
                WelteraChoiceField field = (WelteraChoiceField)this.Field;
                if (field != null)
                {
                    if (this.ControlMode == SPControlMode.Display)
                    {
                        base.CreateChildControls();
                    }
                    else
                    {
                        // WelteraEdit must be set before base.CreateChildControls; Controls.Clear
                        // then drops the base's controls so the layout is built here.
                        this.WelteraEdit = new ASPxRadioButtonList();
                        base.CreateChildControls();
                        this.Controls.Clear();
                        WelteraCtrl.RepeatLayout = RepeatLayout.Table;
                        // Items are laid out in five table columns, filled down each column first.
                        WelteraCtrl.RepeatColumns = 5;
                        WelteraCtrl.RepeatDirection = RepeatDirection.Vertical;
                        WelteraEdit.CssClass = "ms-RadioText";
                        WelteraEdit.TabIndex = this.TabIndex;
                        WelteraEdit.ToolTip = field.Title;
                        // Items must follow field.Choices order, because selection, Value and jump
                        // targets all use the same index.
                        WelteraCtrl.Items.AddRange( CollectionList);
                        if (!string.IsNullOrEmpty(field.ToolTip))
                        {
                            WelteraCtrl.ToolTip = field.ToolTip;
                        }
                        this.Controls.Add(WelteraEdit);
                        if (field.FillInChoice)
                        {
                            string fillinText = this.FillInOptionText;
                            m_fillInButton = new ASPxRadioButton
                            {
                                Text = Microsoft.SharePoint.Utilities.SPHttpUtility.HtmlEncode(fillinText),
                                ToolTip = fillinText,
                                CssClass = "ms-RadioText",
                                GroupName = "RadioButtons"
                            };
                            this.Controls.Add(m_fillInButton);
                            this.Controls.Add(this.FillInTextBoxControl);
                        }
                        // This runs after the fill-in controls are added, because
                        // SetFieldControlValue may check the fill-in button and fill its text.
                        this.SetFieldControlValue(this.ItemFieldValue);
                    }
                }
            }
        }

        private ASPxRadioButtonList WelteraCtrl
        {
            get
            {
                return (ASPxRadioButtonList)this.WelteraEdit;
            }
        }

        [SharePointPermission(SecurityAction.Demand, ObjectModel = true)]
        public override void Focus()
        {
            // Nothing is focused at design time; the null check covers a WelteraEdit that was
            // never assigned.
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
            // The first table row holds the radio list; with fill-in enabled, rows for the fill-in
            // button and the indented text box follow.
            WelteraChoiceField field = (WelteraChoiceField)this.Field;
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
                    // AddAttribute applies to the next tag rendered, so this onclick, which passes
                    // the text box's client ID to SetFocusOnControl, lands on the fill-in button.
                    output.AddAttribute("onclick", "SetFocusOnControl('" + SPHttpUtility.EcmaScriptStringLiteralEncode(this.FillInTextBoxControl.ClientID) + "')", false);
                    m_fillInButton.RenderControl(output);
                    output.RenderEndTag();
                    output.RenderEndTag();
                    output.RenderBeginTag(HtmlTextWriterTag.Tr);
                    output.RenderBeginTag(HtmlTextWriterTag.Td);
                    output.Write("&#160;&#160;&#160;");
                    string setChoiceOption = "SetChoiceOption('" + SPHttpUtility.EcmaScriptStringLiteralEncode(this.m_fillInButton.ClientID) + "')";
                    // Clicking, typing or pasting in the text box calls SetChoiceOption with the
                    // fill-in button's ID.
                    output.AddAttribute("onclick", setChoiceOption, false);
                    output.AddAttribute("onkeypress", setChoiceOption, false);
                    output.AddAttribute("onpaste", setChoiceOption, false);
                    this.FillInTextBoxControl.RenderControl(output);
                    output.RenderEndTag();
                    output.RenderEndTag();
                }
                // Closes the table; the validation message is written after it.
                output.RenderEndTag();
                this.RenderValidationMessage(output);
            }
        }

        /// <summary>
        /// Clears the earlier selection and selects value, which is cast to string.
        /// </summary>
        protected override void SetFieldControlValue(object value)
        {
            // This is a reference comparison, so an equal but distinct string still triggers a
            // refresh.
            if (this.m_value != value || !this.m_hasValueSet)
            {
                this.m_value = value;
                this.m_hasValueSet = true;
                bool noMatch = true;
                WelteraChoiceField field = (WelteraChoiceField)this.Field;
                if (field != null)
                {
                    // The earlier selection and the fill-in button are cleared before matching so
                    // the previous option does not stay on.
                    this.WelteraCtrl.SelectedIndex = -1;
                    if (m_fillInButton != null) m_fillInButton.Checked = false;
                    for (int i = 0; i < this.NumberOfChoices; i++)
                    {
                        string strChoice = field.Choices[i];
                        // Every choice equal to the value's string is selected; no match leaves
                        // noMatch true.
                        if (strChoice == ((string)value))
                        {
                            this.WelteraCtrl.Items[i].Selected = true;
                            noMatch = false;
                        }
                    }
                    // A value matching no choice, null included, checks the fill-in button and
                    // puts the value in the text box.
                    if (field.FillInChoice && noMatch)
                    {
                        m_fillInButton.Checked = true;
                        this.FillInTextBoxControl.Text = (string)value;
                    }
                }
            }
        }

        /// <summary>
        /// Sets ContextNextFieldName from the current answer: the fill-in jump target when the
        /// fill-in button is checked, otherwise the ChoicesJumpTo entry at the first selected
        /// index, so choice 2 selected with ChoicesJumpTo[2] holding a field name makes that name
        /// next; a null target or no selection leaves it unchanged.
        /// </summary>
        internal void SetFirstFieldForNextPage()
        {
            this.EnsureChildControls();
            WelteraChoiceField field = (WelteraChoiceField)this.Field;
            if (field != null)
            {
                if (field.FillInChoice && this.m_fillInButton.Checked)
                {
                    if (field.FillinChoiceJumpTo != null)
                    {
                        this.ContextNextFieldName = field.FillinChoiceJumpTo;
                    }
                }
                else
                {
                    // Only the first selected item counts, and the loop stops there even when its
                    // target is null.
                    int i = 0;
                    while (i < this.NumberOfChoices)
                    {
                        if (this.WelteraCtrl.Items[i].Selected)
                        {
                            if (field.ChoicesJumpTo[i] != null)
                            {
                                this.ContextNextFieldName = field.ChoicesJumpTo[i];
                            }
                            break;
                        }
                        i++;
                    }
                }
            }
        }

        public override object Value
        {
            get
            {
                // In display mode the stored value is returned without reading the list.
                if (this.ControlMode == SPControlMode.Display)
                {
                    this.EnsureChildControls();
                    return this.ItemFieldValue;
                }
                this.EnsureChildControls();
                // Returns the first selected choice, HTML-decoded; the fill-in text is used only
                // when no list item is selected, and the result is null when neither applies.
                int i = 0;
                while (i < this.NumberOfChoices)
                {
                    if (this.WelteraCtrl.Items[i].Selected)
                    {
                        return Microsoft.SharePoint.Utilities.SPHttpUtility.HtmlDecode(this.WelteraCtrl.Items[i].Text);
                    }
                    i++;
                }
                WelteraChoiceField field = (WelteraChoiceField)this.Field;
                if (field != null && field.FillInChoice && this.m_fillInButton.Checked)
                {
                    return this.FillInTextBoxControl.Text.Trim();
                }
                return null;
            }
            set
            {
                // Children are ensured so the list and fill-in controls exist before
                // SetFieldControlValue updates them.
                this.EnsureChildControls();
                this.SetFieldControlValue(value);
            }
        }


    }
}
