/*
 * Code-behind for the WelteraDateTimeField settings editor. It shows a date-only or date-and-time
 * format choice and a three-way default choice, where the first two options are list values and
 * the third takes a date from a picker. On save it writes both back to the field.
 */
using System;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using DevExpress.Web;

namespace TalleNo.CONTROLTEMPLATES.TalleNo
{
    public partial class WelteraDateTimeFieldEditor : baseFieldEditor, IFieldEditor
    {
        protected WelteraDateTimeField WelteraDateTime;

        public bool DisplayAsNewSection { get { return false; } }
        /// <summary>
        /// Registers the stylesheet on every call; control values are loaded only on first load, so
        /// postbacks keep the user's edits.
        /// </summary>
        public void InitializeWithField(SPField field)
        {
            EnsureChildControls();
            WelteraDateTime = field as WelteraDateTimeField;
            Microsoft.SharePoint.WebControls.CssRegistration.Register
                    ("/_layouts/15/styles/weltera-point.css", false);
          
            if (!IsPostBack)
            {
                DateTimeDefaultValue.SelectedIndex = 0;
                if (WelteraDateTime != null)
                {
                    // Format index 1 means date and time and index 0 means date only; OnSaveChange
                    // reads the same mapping.
                    if (WelteraDateTime.DisplayFormat == SPDateTimeFieldFormatType.DateTime)
                        DateTimeFormat.SelectedIndex = 1;
                    else
                        DateTimeFormat.SelectedIndex = 0;

                    // The picker starts at today so it holds a date even when the stored default
                    // is a keyword or empty.
                    ASPxDateTimeStatic.Value = DateTime.Today;
                    // "[today]" in any letter case selects the second option; any other non-empty
                    // default is read as an invariant-culture date and selects the picker option,
                    // and text that is not a date makes Convert.ToDateTime throw. An empty default
                    // keeps the first option.
                    if (WelteraDateTime.DefaultValue != null && WelteraDateTime.DefaultValue.ToLower() == "[today]")
                    {
                        DateTimeDefaultValue.SelectedIndex = 1;
                    }
                    else if (!string.IsNullOrEmpty(WelteraDateTime.DefaultValue))
                    {
                        ASPxDateTimeStatic.Value = Convert.ToDateTime(WelteraDateTime.DefaultValue, System.Globalization.CultureInfo.InvariantCulture);
                        DateTimeDefaultValue.SelectedIndex = 2;
                    }
                }
            }
        }
        /// <summary>
        /// The field is not null-checked here, so a field that is not a WelteraDateTimeField
        /// throws on the first assignment.
        /// </summary>
        public void OnSaveChange(SPField field, bool isNewField)
        {
            WelteraDateTime = field as WelteraDateTimeField;
            if (DateTimeFormat.SelectedIndex == 0)
                WelteraDateTime.DisplayFormat = SPDateTimeFieldFormatType.DateOnly;
            else
                WelteraDateTime.DisplayFormat = SPDateTimeFieldFormatType.DateTime;
            // Indexes 0 and 1 store the radio list's own value. Any other index stores the picker
            // date as culture-invariant text, for example "2024/03/05 14:30:00"; a cleared picker
            // leaves the default as it was.
            if (DateTimeDefaultValue.SelectedIndex == 0)
                WelteraDateTime.DefaultValue = DateTimeDefaultValue.SelectedValue;
            else if (DateTimeDefaultValue.SelectedIndex == 1)
                WelteraDateTime.DefaultValue = DateTimeDefaultValue.SelectedValue;
            else if (ASPxDateTimeStatic.Value != null)
                WelteraDateTime.DefaultValue = Convert.ToDateTime(ASPxDateTimeStatic.Value).ToString("yyyy/MM/dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
