/*
 * Renders a SharePoint yes/no field as a DevExpress checkbox that can also show or hide other rows
 * of the form. The field's FieldHide text, a semicolon-separated list of column titles, travels in
 * the checkbox's Text from CreateChildControls to OnPreRender. CreateChildControls builds a client
 * CheckedChanged handler from that list. OnPreRender writes a startup script that sets each listed
 * row's starting visibility from the checked state, then clears the Text before rendering. Value
 * reads and writes the checkbox in edit mode and the stored item value in display mode, and
 * SetFirstFieldForNextPage picks the next field from the checked state.
 */
using System;
using System.Security.Permissions;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DevExpress.Web.ASPxEditors;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using System.ComponentModel;
using Microsoft.SharePoint.Administration;

namespace TalleNo
{
    [AspNetHostingPermission(SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [SharePointPermission(SecurityAction.InheritanceDemand, ObjectModel = true)]
    [AspNetHostingPermission(SecurityAction.LinkDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
    public class WelteraBooleanFieldControl : BaseWelteraFieldControl
    {

        [SharePointPermission(SecurityAction.Demand, ObjectModel = true)]
        protected override void CreateChildControls()
        {
            // When the field value is cached, the base builds the controls on its own.
            if (base.IsFieldValueCached)
            {
                base.CreateChildControls();
            }
            else if (base.Field != null)
            {
                WelteraBooleanField welteraBooleanField = (WelteraBooleanField)base.Field;
                // Display mode also leaves building to the base.
                if (base.ControlMode == SPControlMode.Display)
                {
                    base.CreateChildControls();
                }
                else
                {
                   string columnScript = "";
                    // The base still runs, but Controls.Clear removes whatever it added, so the
                    // checkbox added below is the only child.
                    this.WelteraEdit = new DevExpress.Web.ASPxEditors.ASPxCheckBox();
                    base.CreateChildControls();
                    this.Controls.Clear();
                    this.WelteraEdit.ID = "AZUxCheckBox";
                    this.WelteraEdit.CssClass = base.CssClass;
                    this.WelteraEdit.TabIndex = base.TabIndex;
                    // The title is set without encoding.
                    this.WelteraEdit.ToolTip = SPHttpUtility.NoEncode(welteraBooleanField.Title);
                    
                    
                    // FieldHide is stored in the checkbox Text so that OnPreRender can read the
                    // same column list later.
                    this.WelteraCtrl.Text = ((WelteraBooleanField)this.Field).FieldHide;
                    if (!string.IsNullOrEmpty(this.WelteraCtrl.Text))
                    {
                        // For example, FieldHide "Notes; Reason" gives col0 for Notes and col1 for
                        // Reason; each title is trimmed before use.
                        string[] cols = this.WelteraCtrl.Text.Split(';');
                        for (int i = 0; i < cols.Length; i++)
                        {
                            // For each listed column the script shows its form row when checked
                            // and hides it when unchecked; the title is put into the script
                            // encoded, its apostrophes escaped for the selector too.
                            columnScript += string.Format(@" $(""textarea[title='{2}']"").val(navigator.{1}); if(s.GetChecked()) {{showColumn(""{0}""); }} else {{ hideColumn(""{0}"");  }}", SPHttpUtility.EcmaScriptStringLiteralEncode(cols[i].Trim()), "col" + i, SPHttpUtility.EcmaScriptStringLiteralEncode(cols[i].Trim().Replace("'", "\\'")));
                        }
                        // hideColumn and showColumn find the form label whose own text, with child
                        // elements removed, equals the title exactly, and toggle that label's
                        // table row.
                        columnScript += @" function hideColumn(c) {  $("".ms-formlabel h3 nobr"").filter(function() {    var thisText = $.trim($(this).clone().children().remove().end().text());    return thisText.indexOf(c) === 0 && thisText.length === c.length;  }).closest(""tr"").hide(); }  function showColumn(c) {  $("".ms-formlabel h3 nobr"").filter(function() {    var thisText = $.trim($(this).clone().children().remove().end().text());    return thisText.indexOf(c) === 0 && thisText.length === c.length;  }).closest(""tr"").show(); }";
                        // The handler runs on each check change, with s as the client checkbox.
                        WelteraCtrl.ClientSideEvents.CheckedChanged = String.Format("function(s,e) {{ {0} }}", columnScript);
                    }

                    this.Controls.Add(WelteraEdit);

                }
            }
        }

        DevExpress.Web.ASPxEditors.ASPxCheckBox WelteraCtrl
        {
            get
            {
                return (DevExpress.Web.ASPxEditors.ASPxCheckBox)this.WelteraEdit;
            }
        }

        [SharePointPermission(SecurityAction.Demand, ObjectModel = true)]
        public override void Focus()
        {
            // Nothing is focused in the designer; EnsureChildControls makes sure the checkbox
            // exists before focusing.
            if (!base.InDesign)
            {
                this.EnsureChildControls();
                if (this.WelteraEdit != null)
                {
                    this.WelteraEdit.Focus();
                }
            }
        }

        [SharePointPermission(SecurityAction.Demand, ObjectModel = true)]
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // The script is written only when a checkbox exists.
            if (this.WelteraEdit != null)
            {
                string columnScript = "";
                if (!string.IsNullOrEmpty(this.WelteraCtrl.Text))
                {
                    // The row toggles are wrapped in a document-ready handler so the form rows
                    // exist when they run.
                    columnScript = @"$(document).ready(function() {";
                    string[] cols = this.WelteraCtrl.Text.Split(';');
                    // The list is already split, so the Text is emptied and the column titles do
                    // not render as the checkbox caption.
                    this.WelteraCtrl.Text = "";
                    for (int i = 0; i < cols.Length; i++)
                    {
                        // On page load each listed row is shown when the checkbox is checked and
                        // hidden otherwise; its textarea's value is kept in navigator.colN, which
                        // a toggle puts back.
                        columnScript += string.Format(@" navigator.{1} = $(""textarea[title='{2}']"").val(); {3}(""{0}""); ", SPHttpUtility.EcmaScriptStringLiteralEncode(cols[i].Trim()), "col" + i, SPHttpUtility.EcmaScriptStringLiteralEncode(cols[i].Trim().Replace("'", "\\'")), this.WelteraCtrl.Checked ? "showColumn" : "hideColumn");
                    }
                    // This closes the ready handler and defines the two helpers at script level,
                    // where both this script and the CheckedChanged handler call them.
                    columnScript += @"}); function hideColumn(c) {  $("".ms-formlabel h3 nobr"").filter(function() {    var thisText = $.trim($(this).clone().children().remove().end().text());    return thisText.indexOf(c) === 0 && thisText.length === c.length;  }).closest(""tr"").hide(); }  function showColumn(c) {  $("".ms-formlabel h3 nobr"").filter(function() {    var thisText = $.trim($(this).clone().children().remove().end().text());    return thisText.indexOf(c) === 0 && thisText.length === c.length;  }).closest(""tr"").show(); }";
                }
                string clientScript = "<script type=\"text/javascript\">document.getElementById('";
                // The script also puts the encoded field title on the rendered element, which it
                // finds by its ClientID.
                clientScript = clientScript + this.WelteraEdit.ClientID + "').title='" + SPHttpUtility.EcmaScriptStringLiteralEncode(base.Field.Title) + "'; "+ columnScript + "</script>";
                // The key includes the ClientID, so each checkbox registers its script once per
                // page.
                if (!this.Page.ClientScript.IsStartupScriptRegistered("CheckboxTitle" + this.WelteraEdit.ClientID))
                {
                    this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "CheckboxTitle" + this.WelteraEdit.ClientID, clientScript);
                }
            }
        }

        /// <summary>
        /// A checked box moves ContextNextFieldName to JumpToYesField and an unchecked one to
        /// JumpToNoField; a null target leaves it unchanged.
        /// </summary>
        internal void SetFirstFieldForNextPage()
        {
            this.EnsureChildControls();
                SPFieldBoolean field = (SPFieldBoolean)base.Field;
                if (field != null)
                {
                    if (((DevExpress.Web.ASPxEditors.ASPxCheckBox)this.WelteraEdit).Checked)
                    {
                        if (field.JumpToYesField != null)
                        {
                            base.ContextNextFieldName = field.JumpToYesField;
                        }
                    }
                    else if (field.JumpToNoField != null)
                    {
                        base.ContextNextFieldName = field.JumpToNoField;
                    }
                }
        }

        protected override void RenderFieldForInput(HtmlTextWriter output)
        {
            WelteraBooleanField field = (WelteraBooleanField)base.Field;
            if (field != null)
            {
                // Only the checkbox, a line break and the validation message are written; the
                // caption Text was cleared in OnPreRender.
                WelteraCtrl.RenderControl(output);
                output.Write("<br/>");

                base.RenderValidationMessage(output);
            }
        }

        public override object Value
        {
            get
            {
                this.EnsureChildControls();
                // In display mode the value is the item's stored value.
                if (base.ControlMode == SPControlMode.Display)
                {
                    return base.ItemFieldValue;
                }
                // Outside display mode the value is the checkbox state as a bool.
                return ((DevExpress.Web.ASPxEditors.ASPxCheckBox)this.WelteraEdit).Checked;
            }
            set
            {
                // A null value is ignored, and the checkbox keeps its current state.
                if (value != null)
                {
                    this.EnsureChildControls();
                    if (value is bool)
                    {
                        ((DevExpress.Web.ASPxEditors.ASPxCheckBox)this.WelteraEdit).Checked = (bool)value;
                    }
                    else
                    {
                        // A non-bool value is converted by passing its text to the field's
                        // GetFieldValue and casting the result to bool.
                        WelteraBooleanField field = (WelteraBooleanField)base.Field;
                        ((DevExpress.Web.ASPxEditors.ASPxCheckBox)this.WelteraEdit).Checked = (bool)field.GetFieldValue(value.ToString());
                    }
                }
            }
        }
    }
}
