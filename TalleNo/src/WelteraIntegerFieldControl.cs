/*
 * Swaps the field's edit control for a DevExpress spin edit that accepts only whole numbers, while
 * display mode and cached values fall back to the base class. CreateChildControls builds the
 * editor, RenderFieldForInput writes it out with its validation message, and Validate checks
 * required input and the field's range. Value, ControlTemplate and Validate all branch on
 * ShowAsPercentage, so that fraction values and the numbers a user types stay consistent.
 */
using System.Security.Permissions;
using System.Web.UI;
using DevExpress.Web.ASPxEditors;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;

namespace TalleNo {
    public class WelteraIntegerFieldControl : BaseWelteraDoubleFieldControl {
        [
            SharePointPermissionAttribute(SecurityAction.Demand, ObjectModel = true)
        ]
        protected override void CreateChildControls() {
            // When the field value is cached, the base class builds the controls and no spin edit
            // is created.
            if (IsFieldValueCached) {
                base.CreateChildControls();
                return;
            }

            WelteraIntegerField azf = (WelteraIntegerField)Field;
            if (azf != null) {
                if (ControlMode == SPControlMode.Display) {
                    base.CreateChildControls();
                    return;
                }

                // Affectation de la class Weltera pour utiliser les controles AZUxPoint
                WelteraEdit = new ASPxSpinEdit();

                base.CreateChildControls();

                // WelteraEdit is assigned before the base call, and clearing afterwards drops
                // whatever children exist so far, leaving the spin edit added at the end as the
                // only child.
                Controls.Clear();

                WelteraEdit.ID = "AZUxSpinEdit";
                WelteraEdit.CssClass = this.CssClass;
                WelteraEdit.TabIndex = this.TabIndex;
                WelteraEdit.ToolTip = SPHttpUtility.NoEncode(azf.Title);

                // Both editor bounds are recomputed from the field's double minimum and maximum
                // through DoubleToDecimal, which also receives the editor's current bound.
                WelteraCtrl.MinValue = DoubleToDecimal(WelteraCtrl.MinValue, azf.MinimumValue);
                WelteraCtrl.MaxValue = DoubleToDecimal(WelteraCtrl.MaxValue, azf.MaximumValue);

                if (!string.IsNullOrEmpty(azf.NullText)) {
                    WelteraCtrl.NullText = azf.NullText;
                }
                // A MaxLength of zero or less leaves the editor's own length limit unchanged.
                if (azf.MaxLength > 0) {
                    ((ASPxTextBoxBase)WelteraCtrl).MaxLength = azf.MaxLength;
                }

                // The editor takes whole numbers only, as the field's values are.
                WelteraCtrl.NumberType = SpinEditNumberType.Integer;

                Controls.Add(WelteraEdit);
            }
        }

        /// <summary>
        /// Only the spin edit, a line break and the validation message are written.
        /// </summary>
        protected override void RenderFieldForInput(HtmlTextWriter output) {
            WelteraIntegerField azf = (WelteraIntegerField)Field;
            if (azf != null) {
                WelteraCtrl.RenderControl(output);
                output.Write("<br/>");
                RenderValidationMessage(output);
            }
        }

        [
            SharePointPermissionAttribute(SecurityAction.Demand, ObjectModel = true)
        ]
        public override void Validate() {
            if ((ControlMode != SPControlMode.Display) && IsValid) {
                SPFieldNumber snf = (SPFieldNumber)Field;
                if (snf != null) {
                    double minValue = snf.MinimumValue;
                    double maxValue = snf.MaximumValue;

                    // Percentage fields hold fractions, so the bounds are scaled to what the user
                    // types: a maximum of 0.5 becomes 50. The double.MinValue and double.MaxValue
                    // sentinels are left alone, because scaling double.MaxValue would overflow to
                    // infinity.
                    if (snf.ShowAsPercentage) {
                        if (minValue != double.MinValue) {
                            minValue *= 100.0;
                        }
                        if (maxValue != double.MaxValue) {
                            maxValue *= 100.0;
                        }
                    }
                    // A required value left empty fails, as it does in the base controls.
                    if (snf.Required && string.IsNullOrEmpty(Text)) {
                        IsValid = false;
                        ErrorMessage = WelteraEdit.ValidationSettings.RequiredField.ErrorText;
                    }
                    // The range check runs whether or not the required check above failed.
                    ValidateNumber(minValue, maxValue);
                }
            }
        }

        /// <summary>
        /// Typed view of WelteraEdit; the cast throws if WelteraEdit holds anything other than an
        /// ASPxSpinEdit.
        /// </summary>
        private ASPxSpinEdit WelteraCtrl {
            get {
                return (ASPxSpinEdit)WelteraEdit;
            }
        }

        /// <summary>
        /// Percentage fields use AlternateTemplate and all others use Template; with no field there
        /// is no template.
        /// </summary>
        protected override ITemplate ControlTemplate {
            get {
                SPFieldNumber snf = (SPFieldNumber)Field;
                if (snf == null) {
                    return null;
                }
                if (snf.ShowAsPercentage) {
                    return AlternateTemplate;
                }
                return this.Template;
            }
        }

        // modification du getter Value pour ne pas utiliser le UI.Control qui ne correspond pas au DevExpress.Web.ASPxEditors
        public override object Value {
            get {
                SPFieldNumber snf = (SPFieldNumber)Field;
                if (snf == null) {
                    return null;
                }
                if (!snf.ShowAsPercentage) {
                    return base.Value;
                }
                if (base.Value == null) {
                    return null;
                }
                // The typed number is turned back into a fraction, so an entry of 25 yields 0.25,
                // matching the scaled bounds in Validate.
                return ((double)base.Value) / 100.0;
            }
        }
    }
}
