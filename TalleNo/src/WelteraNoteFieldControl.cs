/*
 * A multi-line note field control that edits its value in a DevExpress memo. In edit mode,
 * CreateChildControls builds the memo and clears the base class's children. RenderFieldForInput
 * then writes the memo, a line break and the validation message. For append-only fields on
 * versioned lists, OnPreRender empties the text on the first load, display rendering is skipped,
 * and Visible reports false in display mode. Validate adds a 255-character limit in document
 * libraries after the base checks.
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

namespace TalleNo
{
    /// <summary>
    /// Abstract layer between the text-field base and concrete note controls; its
    /// CreateChildControls only passes through to the base.
    /// </summary>
    public abstract class BaseWelteraNoteFieldControl : BaseWelteraTextFieldControl
    {

        protected BaseWelteraNoteFieldControl()
        {
        }

        [SharePointPermission(System.Security.Permissions.SecurityAction.Demand, ObjectModel = true)]
        protected override void CreateChildControls()
        {
            base.CreateChildControls();
        }
    }

    public class WelteraNoteFieldControl : BaseWelteraNoteFieldControl
    {
        public WelteraNoteFieldControl()
        {
        }

        [SharePointPermission(System.Security.Permissions.SecurityAction.Demand, ObjectModel = true)]
        protected override void CreateChildControls()
        {
            // A cached field value or display mode skips the memo entirely and lets the base
            // control build its own children.
            if (base.IsFieldValueCached)
            {
                base.CreateChildControls();
                return;
            }
            // The cast expects the bound field to be a WelteraNoteField; any other non-null field
            // type throws InvalidCastException here.
            WelteraNoteField welteraField = (WelteraNoteField)this.Field;
            if (welteraField != null)
            {
                if (base.ControlMode == SPControlMode.Display)
                {
                    base.CreateChildControls();
                    return;
                }

                // The memo must exist before base.CreateChildControls; the base children are then
                // cleared so only the memo remains.
                this.WelteraEdit = new DevExpress.Web.ASPxEditors.ASPxMemo();

                base.CreateChildControls();
                Controls.Clear();

                this.WelteraEdit.ID = "AZUxMemo";
                // TabIndex and CssClass are copied from this control onto the memo, because the
                // memo replaces the base's cleared editor and must carry the same settings.
                this.WelteraEdit.TabIndex = TabIndex;
                this.WelteraEdit.CssClass = CssClass;
                this.WelteraEdit.ToolTip = SPHttpUtility.NoEncode(welteraField.Title);
                if (!string.IsNullOrEmpty(welteraField.NullText))
                {
                    this.WelteraCtrl.NullText = welteraField.NullText;
                }
                // The visible height follows the field's configured line count.
                this.WelteraCtrl.Rows = welteraField.NumberOfLines;
                // Width and text direction apply only when the base reports HandleTextField. A
                // DisplaySize of zero or less keeps the copied CssClass and the memo's default
                // width.
                if (base.HandleTextField)
                {
                    if (base.DisplaySize > 0)
                    {
                        this.WelteraEdit.CssClass = "ms-input";
                        this.WelteraCtrl.Columns = base.DisplaySize;
                    }
                    if (!string.IsNullOrEmpty(welteraField.Direction))
                    {
                        this.WelteraEdit.Attributes["dir"] = SPHttpUtility.HtmlEncode(welteraField.Direction);
                    }
                }
                Controls.Add(this.WelteraEdit);
            }
        }


        [SharePointPermission(System.Security.Permissions.SecurityAction.Demand, ObjectModel = true)]
        protected override void OnPreRender(EventArgs e)
        {

            if (this.IsFieldValueCached)
            {
                base.OnPreRender(e);
                return;
            }
            // The field is read as SharePoint's multi-line text type to get AppendOnly; a null
            // field skips pre-render work entirely, including the base call.
            SPFieldMultiLineText field = (SPFieldMultiLineText)this.Field;
            if (field != null)
            {
                // The base pre-render runs first, and the text is cleared only afterwards.
                base.OnPreRender(e);
                // For an append-only field on a versioned list, the edit box starts empty on the
                // first load, so a save adds a new entry instead of resending the earlier text.
                if (!base.Page.IsPostBack && base.ControlMode != SPControlMode.Display && field.AppendOnly && this.List != null && this.List.EnableVersioning)
                {
                    this.Text = string.Empty;
                }
            }

        }

        protected override void RenderFieldForDisplay(HtmlTextWriter output)
        {

            SPFieldMultiLineText field = (SPFieldMultiLineText)this.Field;
            // Append-only history on a versioned list is rendered nowhere here; the base display
            // runs only otherwise.
            if (field == null || !field.AppendOnly || this.List == null || !this.List.EnableVersioning)
            {
                base.RenderFieldForDisplay(output);
            }
        }

        public override bool Visible
        {
            [SharePointPermission(System.Security.Permissions.SecurityAction.Demand, ObjectModel = true)]
            get
            {
                // In display mode the control hides itself for append-only fields on versioned
                // lists.
                if (!base.IsFieldValueCached && base.ControlMode == SPControlMode.Display)
                {
                    SPFieldMultiLineText field = (SPFieldMultiLineText)this.Field;
                    if (field != null && field.AppendOnly && this.List != null && this.List.EnableVersioning)
                    {
                        return false;
                    }
                }
                return base.Visible;
            }
            [SharePointPermission(System.Security.Permissions.SecurityAction.Demand, ObjectModel = true)]
            set
            {
                base.Visible = value;
            }
        }

        [SharePointPermission(System.Security.Permissions.SecurityAction.Demand, ObjectModel = true)]
        public override void Validate()
        {
            // The checks run only outside display mode and only while no earlier check has marked
            // the control invalid. The length check runs inside this block even when base.Validate
            // has just set IsValid to false, and then replaces its error message.
            if ((base.ControlMode != SPControlMode.Display) && base.IsValid)
            {
                base.Validate();
                // In document libraries the text is capped at 255 characters unless unlimited
                // length is enabled; exactly 255 passes, 256 fails.
                if (this.List != null && this.List.BaseType == SPBaseType.DocumentLibrary && this.Field != null && (!((SPFieldMultiLineText)this.Field).UnlimitedLengthInDocumentLibrary && (this.Text != null && this.Text.Length > 255)))
                {
                    // The message resource is formatted with 255 as the limit shown to the user.
                    base.ErrorMessage = SPResource.GetString("InputLengthGreaterThanMaxLength", new object[] { 255 });
                    base.IsValid = false;
                }
            }
        }

        protected override void RenderFieldForInput(HtmlTextWriter output)
        {
            WelteraNoteField welteraField = (WelteraNoteField)this.Field;
            if (welteraField != null)
            {
                // Only the memo is rendered here, since the base's children were cleared when it
                // was built.
                this.WelteraCtrl.RenderControl(output);
                output.Write("<br/>");
                base.RenderValidationMessage(output);
            }
        }

        /// <summary>
        /// Casts the shared editor to the memo type; it returns null until CreateChildControls has
        /// assigned the editor, so callers must build child controls first.
        /// </summary>
        ASPxMemo WelteraCtrl
        {
            get
            {
                return (ASPxMemo)WelteraEdit;
            }
        }
    }
}
