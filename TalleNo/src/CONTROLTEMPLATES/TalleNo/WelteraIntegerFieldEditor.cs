using Microsoft.SharePoint.WebControls;
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using Microsoft.SharePoint.WebPartPages;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint;
using DevExpress.Web.ASPxEditors;

namespace TalleNo.CONTROLTEMPLATES.TalleNo
{
    /// <summary>
    /// Summary description for WelteraIntegerField.
    /// </summary>
    public class WelteraIntegerFieldEditor : baseFieldEditor, IFieldEditor
    {
        WelteraIntegerField welteraInteger;
        #region Web Form Designer generated code
        protected System.Web.UI.WebControls.Panel panelEditor;
        protected System.Web.UI.UserControl inputFormControlWelteraDoubleData;
        protected ASPxSpinEdit welteraMin;
        protected ASPxSpinEdit welteraMax;
        protected System.Web.UI.UserControl inputFormControlWelteraDoubleDefault;
        protected ASPxSpinEdit WelteraDefault;
        protected System.Web.UI.WebControls.Panel panelError;
        protected System.Web.UI.WebControls.Label labelError;
        #endregion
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
            this.EnsureChildControls();
            welteraInteger = field as WelteraIntegerField;
            CssRegistration.Register("/_layouts/15/styles/weltera-point.css");

            if (!this.IsPostBack)
            {
                if (welteraInteger != null)
                {

                    // A bound that is not set (double.MinValue or double.MaxValue) opens as a blank box.
                    welteraMax.Value = welteraInteger.MaximumValue != double.MaxValue ? (object)DoubleToDecimal(welteraInteger.MaximumValue) : null;
                    welteraMin.Value = welteraInteger.MinimumValue != double.MinValue ? (object)DoubleToDecimal(welteraInteger.MinimumValue) : null;


                    if (!string.IsNullOrEmpty(welteraInteger.DefaultValue))
                    {
                        WelteraDefault.Value = welteraInteger.DefaultValue;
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
            // The field is taken again from the argument on save, since the cached value from
            // initialization does not survive a postback.
            welteraInteger = field as WelteraIntegerField;

            bool setValue = true;
            //檢查最大最小值設定
            if (HasValue(welteraMax.Value) && HasValue(welteraMin.Value))
            {
                // A maximum at or below the minimum, such as max 5 and min 10, clears both limits
                // (no range) instead of keeping an inverted range.
                if (Convert.ToDouble(welteraMax.Value) <= Convert.ToDouble(welteraMin.Value))
                {
                    welteraInteger.MaximumValue = double.MaxValue;
                    welteraInteger.MinimumValue = double.MinValue;
                    setValue = false;
                }
            }

            if (setValue)
            {
                if (HasValue(welteraMax.Value))
                {
                    welteraInteger.MaximumValue = System.Convert.ToDouble(welteraMax.Value);
                }
                else
                {
                    // A blank limit is stored as no bound.
                    welteraInteger.MaximumValue = double.MaxValue;
                }

                if (HasValue(welteraMin.Value))
                {
                    welteraInteger.MinimumValue = System.Convert.ToDouble(welteraMin.Value);
                }
                else
                {
                    welteraInteger.MinimumValue = double.MinValue;
                }
            }


            // A blank default box leaves the existing default unchanged rather than clearing it.
            if (HasValue(WelteraDefault.Value))
            {
                welteraInteger.DefaultValue = WelteraDefault.Value.ToString();
            }
        }
        #endregion
    }
}
