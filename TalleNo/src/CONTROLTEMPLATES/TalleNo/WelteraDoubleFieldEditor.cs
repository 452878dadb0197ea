/*
 * Edits the settings of a custom SharePoint number field: the minimum and maximum, the default
 * value and the number of decimal places. On the first request only, InitializeWithField fills the
 * spin editors from the field and turns unset bounds into blank boxes. OnSaveChange reads the
 * boxes back and turns blank limits into unbounded ones. It leaves the format or the default
 * untouched when their boxes are blank. Both methods cast the passed field into welteraDouble
 * again on every call.
 */
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using System.Web.UI.HtmlControls;
using DevExpress.Web.ASPxEditors;
using Microsoft.SharePoint;

namespace TalleNo.CONTROLTEMPLATES.TalleNo
{
    public class WelteraDoubleFieldEditor : baseFieldEditor, IFieldEditor
    {
        #region Web Form Designer generated code
        protected System.Web.UI.WebControls.Panel panelEditor;
        protected System.Web.UI.UserControl inputFormControlWelteraDoubleData;
        protected ASPxSpinEdit welteraMin;
        protected ASPxSpinEdit welteraMax;
        protected System.Web.UI.UserControl inputFormControl1;
        protected ASPxSpinEdit ASPxDecimalPlace;
        protected Label Label1;
        protected System.Web.UI.UserControl inputFormControlWelteraDoubleDefault;
        protected ASPxSpinEdit WelteraDefault;
        protected System.Web.UI.WebControls.Panel panelError;
        protected System.Web.UI.WebControls.Label labelError;
        #endregion

        /// <summary>
        /// Set by each IFieldEditor call from its field argument. It is null when that field is not
        /// a WelteraDoubleField, and then InitializeWithField leaves the controls empty.
        /// </summary>
        WelteraDoubleField welteraDouble;
        #region IFieldEditor Members
        /// <summary>
        /// DisplayAsNewSection - Get
        /// </summary>
        public bool DisplayAsNewSection
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// InitializeWithField - initialise the webcontrol
        /// </summary>
        /// <param name="field">The input field</param>
        public void InitializeWithField(SPField field)
        {
            // The child controls must exist before the spin editors are filled.
            this.EnsureChildControls();

            welteraDouble = field as WelteraDoubleField;

            Microsoft.SharePoint.WebControls.CssRegistration.Register("/_layouts/15/styles/weltera-point.css");

            // On a postback the controls keep the posted values and are not reloaded from the
            // field.
            if (!this.IsPostBack)
            {
                if (welteraDouble != null)
                {
                    // Casting the enum to int gives its numeric value, so TwoDecimals opens as 2.
                    // The catch falls back to 0 decimal places.
                    int decimalPlaces = 0;
                    try
                    {
                        decimalPlaces = (int)welteraDouble.DisplayFormat;
                    }
                    catch
                    {
                        decimalPlaces = 0;
                    }

                    // Negative enum values, such as the automatic format, open as a blank box,
                    // and saving a blank box keeps the format.
                    this.ASPxDecimalPlace.Value = decimalPlaces >= 0 ? (object)decimalPlaces : null;

                    // A bound that is not set (double.MinValue or double.MaxValue) opens as a blank box.
                    welteraMax.Value = welteraDouble.MaximumValue != double.MaxValue ? (object)DoubleToDecimal(welteraDouble.MaximumValue) : null;
                    welteraMin.Value = welteraDouble.MinimumValue != double.MinValue ? (object)DoubleToDecimal(welteraDouble.MinimumValue) : null;


                    // An empty stored default leaves the default box as it is.
                    if (!string.IsNullOrEmpty(welteraDouble.DefaultValue))
                    {
                        WelteraDefault.Value = welteraDouble.DefaultValue;
                    }



                }
            }
        }


        /// <summary>
        /// OnSaveChange - save the changes
        /// </summary>
        /// <param name="field">The field to be saved</param>
        /// <param name="isNewField">Is it a new field?</param>
        public void OnSaveChange(SPField field, bool isNewField)
        {

            welteraDouble = field as WelteraDoubleField;

            //檢查最大最小值設定
            bool setValue = true;
            // The range check runs only when both limits are filled in. With one limit blank, the
            // other is stored on its own below.
            if (HasValue(welteraMax.Value) && HasValue(welteraMin.Value))
            {
                // A maximum at or below the minimum, such as max 1.5 and min 2, clears both limits
                // (no range) instead of keeping an inverted range.
                if (Convert.ToDouble(welteraMax.Value) <= Convert.ToDouble(welteraMin.Value))
                {
                    // Example: max 3 and min 3 are equal, so both limits become unbounded, and
                    // setValue = false skips the block below that would store them again.
                    welteraDouble.MaximumValue = double.MaxValue;
                    welteraDouble.MinimumValue = double.MinValue;
                    setValue = false;
                }
            }

            if (setValue)
            {
                if (HasValue(welteraMax.Value))
                {
                    // Each filled limit is stored as a double. For example, min 2 with a blank max
                    // saves MinimumValue 2 and MaximumValue double.MaxValue.
                    welteraDouble.MaximumValue = System.Convert.ToDouble(welteraMax.Value);
                }
                else
                {
                    // A blank limit is stored as no bound.
                    welteraDouble.MaximumValue = double.MaxValue;
                }

                if (HasValue(welteraMin.Value))
                {
                    welteraDouble.MinimumValue = System.Convert.ToDouble(welteraMin.Value);
                }
                else
                {
                    welteraDouble.MinimumValue = double.MinValue;
                }
            }


            // A blank default box leaves the field's existing DefaultValue unchanged instead of
            // clearing it.
            if (HasValue(WelteraDefault.Value))
            {
                welteraDouble.DefaultValue = WelteraDefault.Value.ToString();
            }


            //Number 
            //* 0 - 0 decimal places 
            //* 1 - 1 decimal places 
            //* 2 - 2 decimal places 
            //* 3 - 3 decimal places 
            //* 4 - 4 decimal places 
            //* 5 - 5 decimal places 
            if (this.ASPxDecimalPlace.Value != null && this.ASPxDecimalPlace.Value.ToString().Length > 0)
            {
                // Values 0 to 5 map to the matching fixed format, and any other number, such as 6
                // or -1, saves Automatic. A blank box skips this whole block and keeps the current
                // format.
                int decimalPlace = Convert.ToInt32(this.ASPxDecimalPlace.Value);
                if (decimalPlace == 0)
                {
                    welteraDouble.DisplayFormat = SPNumberFormatTypes.NoDecimal;

                }
                else if (decimalPlace == 1)
                {
                    welteraDouble.DisplayFormat = SPNumberFormatTypes.OneDecimal;
                }
                else if (decimalPlace == 2)
                {
                    welteraDouble.DisplayFormat = SPNumberFormatTypes.TwoDecimals;
                }
                else if (decimalPlace == 3)
                {
                    welteraDouble.DisplayFormat = SPNumberFormatTypes.ThreeDecimals;
                }
                else if (decimalPlace == 4)
                {
                    welteraDouble.DisplayFormat = SPNumberFormatTypes.FourDecimals;
                }
                else if (decimalPlace == 5)
                {
                    welteraDouble.DisplayFormat = SPNumberFormatTypes.FiveDecimals;
                }
                else
                {
                    welteraDouble.DisplayFormat = SPNumberFormatTypes.Automatic;
                }
            }


        }
        #endregion
    }
}
