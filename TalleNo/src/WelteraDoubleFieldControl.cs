/*
 * Builds the edit control for a WelteraDoubleField. When the field value is cached, in display
 * mode, or when the field is of another type, child creation is left to the base class. Otherwise
 * the control creates a DevExpress spin editor, lets the base create its children, then clears
 * them so that the spin editor is the only child. Before the editor is added back, its range, null
 * text and decimal places are set from the field. RenderFieldForInput writes that editor, a line
 * break and the base validation message.
 */
namespace TalleNo
{
    using Microsoft.SharePoint.WebControls;
    using System.Web.UI;
    using Microsoft.SharePoint;
    using System.Web.UI.WebControls;
    using Microsoft.SharePoint.Security;
    using Microsoft.SharePoint.Utilities;
    using DevExpress.Web.ASPxEditors;




    /// <summary>
    /// double field control  class
    /// </summary>

    public class WelteraDoubleFieldControl : BaseWelteraDoubleFieldControl
    {

    #region Method of overriden from BaseFieldControl

        /// <summary>
        /// Creates the child controls
        /// </summary>
        [SharePointPermission(System.Security.Permissions.SecurityAction.Demand, ObjectModel = true)]
        protected override void CreateChildControls()
        {
            if (this.IsFieldValueCached)
            {
                base.CreateChildControls();
                return;
            }

            WelteraDoubleField  field = this.Field as WelteraDoubleField ;
            if (field != null)
            {
                if (this.ControlMode == SPControlMode.Display)
                {
                    base.CreateChildControls();
                    return;
                }
                // Assigned before the base call, so WelteraEdit already refers to the spin editor
                // while the base builds its children.
                this.WelteraEdit = new DevExpress.Web.ASPxEditors.ASPxSpinEdit();
                base.CreateChildControls();
                // Removes every child the base call just added.
                this.Controls.Clear();
                this.WelteraEdit.ID = "AZUxDoubleEdit";
                this.WelteraEdit.CssClass = this.CssClass;
                this.WelteraEdit.TabIndex = this.TabIndex;
                this.WelteraEdit.ToolTip = SPHttpUtility.NoEncode(field.Title);
                this.WelteraCtrl.MinValue = DoubleToDecimal(WelteraCtrl.MinValue , field.MinimumValue);
                this.WelteraCtrl.MaxValue = DoubleToDecimal(WelteraCtrl.MaxValue, field.MaximumValue);
                if (!string.IsNullOrEmpty(field.NullText))
                    WelteraCtrl.NullText = field.NullText;
                int displaydecimal = 0;
                // A failing cast falls back to one decimal place. A negative format value, such as
                // Automatic (-1), falls back the same way. TwoDecimals gives 2.
                try { displaydecimal = (int)field.DisplayFormat; }
                catch { displaydecimal = (int)SPNumberFormatTypes.OneDecimal; }
                if (displaydecimal < 0) displaydecimal = (int)SPNumberFormatTypes.OneDecimal;
                WelteraCtrl.DecimalPlaces = displaydecimal;
                WelteraCtrl.NumberType = SpinEditNumberType.Float;
                this.Controls.Add(this.WelteraEdit);
            }

        }

        /// <summary>
        /// The edit control as a spin editor
        /// </summary>
        private ASPxSpinEdit WelteraCtrl
        {
            get { return (ASPxSpinEdit)this.WelteraEdit; }
        }

        /// <summary>
        /// Renders the field for input
        /// </summary>
        /// <param name="output">The <see cref="HtmlTextWriter"/> used to render the field.</param>
        protected override void RenderFieldForInput(HtmlTextWriter output)
        {
            WelteraDoubleField  field = this.Field as WelteraDoubleField ;
            if (field != null)
            {
                // Renders only when the field is a WelteraDoubleField, which is the case in which
                // CreateChildControls built the spin editor outside display mode.
                WelteraCtrl.RenderControl(output);
                output.Write("<br/>");
                base.RenderValidationMessage(output);

            }
        }

    #endregion
    }
}
