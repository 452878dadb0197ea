/*
 * Edit control for the Weltera choice field. It shows the choices in a DevExpress combo box and,
 * when the field allows fill-in values, adds a pair of radio buttons and a free-text box. OnInit
 * may append web list titles or workflow template names to the field's choices before the controls
 * are built. CreateChildControls builds the editors, and RenderFieldForInput lays them out. The
 * Value property maps between the stored text and the combo selection or fill-in text, and
 * SetFirstFieldForNextPage turns the current choice into a jump target stored in
 * ContextNextFieldName.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using DevExpress.Web.ASPxEditors;
using System.Web.UI.HtmlControls;

namespace TalleNo
{
    [ValidationProperty("SelectedItem")]
    [AspNetHostingPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(System.Security.Permissions.SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [SupportsEventValidation]
    public class WelteraDropDownControl : BaseWelteraChoiceFieldControl
    {
        /// <summary>
        /// The combo box index that means nothing is selected.
        /// </summary>
        private const int NoSelection = -1;

        private ASPxRadioButton m_dropDownButton;

        private ASPxRadioButton m_fillInButton;

        private HtmlGenericControl m_dropDownButtonLabel;

        /// <summary>
        /// When true, combo index 0 is a blank entry and choice indexes are one lower than combo
        /// indexes.
        /// </summary>
        private bool m_bHasBlankChoice;

        [SharePointPermission(System.Security.Permissions.SecurityAction.Demand, ObjectModel = true)]
        protected override void CreateChildControls()
        {
            // With a cached value, and in display mode, only the base controls are built.
            if (base.IsFieldValueCached)
            {
                base.CreateChildControls();
                return;
            }
            WelteraChoiceField welteraField = (WelteraChoiceField)this.Field;
            if (welteraField != null)
            {
                if (base.ControlMode == SPControlMode.Display)
                {
                    base.CreateChildControls();
                    return;
                }

                // The combo box is assigned to WelteraEdit before the base call. The Clear that
                // follows discards any children the base added, so only the controls added below
                // remain.
                this.WelteraEdit = new DevExpress.Web.ASPxEditors.ASPxComboBox();

                base.CreateChildControls();
                this.Controls.Clear();

                this.WelteraEdit.ID = "AZUxDropDown";
                this.WelteraEdit.CssClass = "ms-RadioText";
                this.WelteraEdit.ToolTip = SPHttpUtility.NoEncode(welteraField.Title);

                if (welteraField.FillInChoice)
                {
                    // With fill-in enabled, the title tooltip gets the resource hint appended. A
                    // non-empty field tooltip below replaces either form, because WelteraCtrl is
                    // the same object as WelteraEdit.
                    this.WelteraEdit.ToolTip = this.WelteraEdit.ToolTip + ": " + SPHttpUtility.NoEncode(SPResource.GetString("DropDownChoiceDropDownToolTip"));
                }
                if (!string.IsNullOrEmpty(welteraField.ToolTip))
                {
                    this.WelteraCtrl.ToolTip = welteraField.ToolTip;
                }

                // Clearing first keeps repeated builds from duplicating the items.
                this.WelteraCtrl.Items.Clear();
                    this.WelteraCtrl.Items.AddRange(this.CollectionList);

                Controls.Add(this.WelteraEdit);

                //
                // If user is allowed to specify a custom text value as well, create the radio select buttons, 
                // fill-in textbox, etc.
                //
                if (welteraField.FillInChoice)
                {
                    // Both radio buttons share one GroupName so that only one of them can be
                    // checked. The label is hidden with the ms-hidden class and points at the
                    // drop-down button through its for attribute.
                    this.m_dropDownButton = new ASPxRadioButton();
                    this.m_dropDownButton.ID = "DropDownButton";
                    this.m_dropDownButton.GroupName = "FillInButton";
                    this.m_dropDownButton.ToolTip = SPHttpUtility.NoEncode(welteraField.Title + ": " + SPResource.GetString("DropDownChoiceButtonToolTip"));
                    this.Controls.Add(this.m_dropDownButton);
                    this.m_dropDownButtonLabel = new HtmlGenericControl("label");
                    this.m_dropDownButtonLabel.Attributes["class"] = "ms-hidden";
                    this.m_dropDownButtonLabel.Attributes["for"] = this.m_dropDownButton.ClientID;
                    this.m_dropDownButtonLabel.InnerHtml = SPHttpUtility.HtmlEncode(welteraField.Title + ": " + SPResource.GetString("DropDownChoiceButtonToolTip"));
                    this.Controls.Add(m_dropDownButtonLabel);
                    this.m_fillInButton = new ASPxRadioButton();
                    this.m_fillInButton.ID = "FillInButton";
                    this.m_fillInButton.Text = SPHttpUtility.HtmlEncode(this.FillInOptionText);
                    this.m_fillInButton.ToolTip = SPHttpUtility.NoEncode(welteraField.Title + ": " + this.FillInOptionText);
                    this.m_fillInButton.CssClass = "ms-RadioText";
                    this.m_fillInButton.GroupName = "FillInButton";
                    this.Controls.Add(this.m_fillInButton);
                    this.Controls.Add(base.FillInTextBoxControl);
                }
                //
                // Set the selection as required.
                //
                if (null == this.Page || !this.Page.IsPostBack)
                {
                    this.WelteraCtrl.SelectedIndex = NoSelection;
                    if (welteraField.FillInChoice)
                    {
                        this.m_dropDownButton.Checked = true;
                    }
                }
            }
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            if (this.Field is WelteraChoiceField && this.Web != null)
            {
                WelteraChoiceField fld = (WelteraChoiceField)this.Field;

                // The comparisons are exact and case-sensitive. Any other value, including empty,
                // imports nothing. This runs on every initialisation of the control.
                if (fld.ImportChoices == "list")
                {
                    for (int i = 0;
                            i < this.Web.Lists.Count; i++)
                    {
                        fld.AddChoice(this.Web.Lists[i].Title);
                    }
                }

                else if (fld.ImportChoices == "workflow")
                {
                    for (int i = 0;
                            i < this.Web.WorkflowTemplates.Count; i++)
                    {
                        fld.AddChoice(this.Web.WorkflowTemplates[i].Name);
                    }
                }
            }
        }

        [SharePointPermission(System.Security.Permissions.SecurityAction.Demand, ObjectModel = true)]
        public override void Focus()
        {

            // Does nothing at design time. EnsureChildControls makes sure the combo box exists
            // before it is focused.
            if (!base.InDesign)
            {
                this.EnsureChildControls();
                if (this.WelteraEdit != null)
                {
                    this.WelteraCtrl.Focus();
                }
            }

        }

        protected override void RenderFieldForInput(HtmlTextWriter output)
        {
            WelteraChoiceField welteraField = (WelteraChoiceField)this.Field;

            if (welteraField != null)
            {
                // Without fill-in, only the combo box and a line break are written.
                if (!welteraField.FillInChoice)
                {
                    this.WelteraCtrl.RenderControl(output);
                    output.Write("<br/>");
                }
                else
                {
                    // With fill-in, a three-row table is written: the drop-down option with the
                    // combo box, then the fill-in option, then the indented text box. Each
                    // AddAttribute is queued for the next tag the writer opens, so each onclick or
                    // onfocus lands on the element rendered right after it.
                    // EcmaScriptStringLiteralEncode escapes the client ids for use inside the
                    // single-quoted script strings.
                    output.AddAttribute(HtmlTextWriterAttribute.Cellpadding, "0");
                    output.AddAttribute(HtmlTextWriterAttribute.Cellspacing, "1");
                    output.RenderBeginTag(HtmlTextWriterTag.Table);
                    output.RenderBeginTag(HtmlTextWriterTag.Tr);
                    output.RenderBeginTag(HtmlTextWriterTag.Td);
                    this.m_dropDownButton.RenderControl(output);
                    m_dropDownButtonLabel.RenderControl(output);
                    output.AddAttribute("onclick", "SetChoiceOption('" + SPHttpUtility.EcmaScriptStringLiteralEncode(this.m_dropDownButton.ClientID) + "')", false);
                    this.WelteraCtrl.RenderControl(output);
                    output.RenderEndTag();
                    output.RenderEndTag();
                    output.RenderBeginTag(HtmlTextWriterTag.Tr);
                    output.RenderBeginTag(HtmlTextWriterTag.Td);
                    output.AddAttribute("onclick", "SetFocusOnControl('" + SPHttpUtility.EcmaScriptStringLiteralEncode(base.FillInTextBoxControl.ClientID) + "')", false);
                    this.m_fillInButton.RenderControl(output);
                    output.RenderEndTag();
                    output.RenderEndTag();
                    output.RenderBeginTag(HtmlTextWriterTag.Tr);
                    output.RenderBeginTag(HtmlTextWriterTag.Td);
                    output.Write("&#160;&#160;&#160;");
                    string setChoiceOption = "SetChoiceOption('" + SPHttpUtility.EcmaScriptStringLiteralEncode(this.m_fillInButton.ClientID) + "')";
                    output.AddAttribute("onclick", setChoiceOption, false);
                    output.AddAttribute("onfocus", setChoiceOption, false);
                    base.FillInTextBoxControl.RenderControl(output);
                    output.RenderEndTag();
                    output.RenderEndTag();
                    output.RenderEndTag();
                }

                // The validation message follows the input in both layouts.
                base.RenderValidationMessage(output);
            }
        }

        private void SetFirstFieldForDropDown(WelteraChoiceField fld)
        {

            int selectedIndex = this.WelteraCtrl.SelectedIndex;

            // Converts the combo index to a choice index. For example, with a blank entry, combo
            // index 3 reads ChoicesJumpTo[2], and index 0 (the blank) sets no jump.
            if (this.m_bHasBlankChoice)
            {
                if (selectedIndex == 0)
                {
                    return;
                }
                selectedIndex--;
            }

            // With nothing selected, selectedIndex is -1 here and no jump target is set.
            if (selectedIndex >= 0 && fld.ChoicesJumpTo[selectedIndex] != null)
            {
                ContextNextFieldName = fld.ChoicesJumpTo[selectedIndex];
            }

        }

        /// <summary>
        /// Builds the child controls first so the radio buttons and the combo box reflect the
        /// posted state.
        /// </summary>
        internal void SetFirstFieldForNextPage()
        {
            this.EnsureChildControls();
            WelteraChoiceField welteraField = (WelteraChoiceField)this.Field;
            if (welteraField != null)
            {
                if (!welteraField.FillInChoice)
                {
                    this.SetFirstFieldForDropDown(welteraField);
                }
                else
                {
                    if (this.m_dropDownButton.Checked)
                    {
                        this.SetFirstFieldForDropDown(welteraField);
                    }

                    // This check comes after the drop-down one, so if both buttons were checked
                    // the fill-in jump target would win.
                    if (this.m_fillInButton.Checked && welteraField.FillinChoiceJumpTo!=null)
                    {
                        ContextNextFieldName = welteraField.FillinChoiceJumpTo;
                    }
                }


            }
        }


        public override object Value
        {
            get
            {
                // Display mode returns the stored item value without building any controls.
                if (base.ControlMode == SPControlMode.Display)
                {
                    return base.ItemFieldValue;
                }

                WelteraChoiceField welteraField = (WelteraChoiceField)base.Field;

                if (welteraField == null)
                {
                    return null;
                }

                EnsureChildControls();
                if (!welteraField.FillInChoice)
                {
                    if (WelteraCtrl.SelectedIndex >= 0)
                    {
                        return WelteraCtrl.SelectedItem.Value;
                    }
                    return null;
                }

                // With fill-in enabled, the checked radio button decides the source: the combo
                // selection, the trimmed fill-in text, or null when neither button is checked.
                if (this.m_dropDownButton.Checked)
                {
                    if (WelteraCtrl.SelectedIndex >= 0)
                    {
                        return WelteraCtrl.SelectedItem.Value;
                    }
                    return null;
                }

                if (!this.m_fillInButton.Checked)
                {
                    return null;
                }
                return this.FillInTextBoxControl.Text.Trim();

            }

            set
            {
                WelteraChoiceField welteraField = (WelteraChoiceField)this.Field;

                if (welteraField != null)
                {
                    this.EnsureChildControls();
                    if (this.WelteraEdit != null)
                    {
                        // Null clears the selection and, with fill-in enabled, checks the
                        // drop-down option.
                        if (value == null)
                        {
                            WelteraCtrl.SelectedIndex = NoSelection;
                            if (welteraField.FillInChoice)
                            {
                                this.m_dropDownButton.Checked = true;
                            }
                            return;
                        }

                        string text = value.ToString();
                        // Exact, case-sensitive match against the first NumberOfChoices choices.
                        // For example, with Choices "Red" and "Green", the value "Green" sets
                        // SelectedIndex to 1.
                        for (int i = 0; i < base.NumberOfChoices; i++)
                        {
                            if (text == welteraField.Choices[i])
                            {
                                WelteraCtrl.SelectedIndex = i;
                                if (welteraField.FillInChoice)
                                {
                                    this.m_dropDownButton.Checked = true;
                                }
                                return;
                            }
                        }
                        // Text that is not a choice goes into the fill-in box when fill-in is
                        // allowed; otherwise the selection is cleared.
                        if (welteraField.FillInChoice)
                        {
                            this.FillInTextBoxControl.Text = text;
                            this.m_fillInButton.Checked = true;
                            return;
                        }
                        WelteraCtrl.SelectedIndex = NoSelection;
                    }
                }

            }
        }

        /// <summary>
        /// Casts the stored editor to a combo box. A null editor gives null, and any other editor
        /// type throws InvalidCastException.
        /// </summary>
        ASPxComboBox WelteraCtrl
        {
            get
            {
                return (ASPxComboBox)WelteraEdit;
            }
        }
    }
}
