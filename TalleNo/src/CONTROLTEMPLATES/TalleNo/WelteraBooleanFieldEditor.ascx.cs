/*
 * Code-behind for the WelteraBooleanField settings editor: on first load it fills a default-value
 * drop-down and a field-hide text box from the field, and on save it writes them back.
 */
using System;
using System.Web.UI.WebControls;

using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;

namespace TalleNo.CONTROLTEMPLATES.TalleNo
{
    public partial class WelteraBooleanFieldEditor : baseFieldEditor, IFieldEditor
    {
        protected WelteraBooleanField WelteraBool;

        public bool DisplayAsNewSection { get { return false; } }
        /// <summary>
        /// Keeps the first field it is given. A default of "1" selects the first item, and anything
        /// else, including null, selects the second. Postbacks skip the reload so the user's
        /// choices survive.
        /// </summary>
        public void InitializeWithField(SPField field)
        {
            EnsureChildControls();
            if (field != null && WelteraBool == null)
            {
                WelteraBool = field as WelteraBooleanField;
            }

            if (!IsPostBack && WelteraBool != null)
            {
                if (WelteraBool.DefaultValue == "1")
                {
                    BoolDefaultValue.SelectedIndex = 0;
                }
                else
                {
                    BoolDefaultValue.SelectedIndex = 1;
                }

                if (!String.IsNullOrEmpty(WelteraBool.FieldHide))
                {
                    WelteraFieldHide.Text = WelteraBool.FieldHide;
                }
            }
        }
        /// <summary>
        /// WelteraBool is not null-checked, so a field of another type throws here.
        /// </summary>
        public void OnSaveChange(SPField field, bool isNewField)
        {
          if (field != null && WelteraBool == null)
            {
                WelteraBool = field as WelteraBooleanField;
            }
            if (BoolDefaultValue.SelectedIndex > -1)
            {
                // Stores the list item's value, not its index.
                WelteraBool.DefaultValue = BoolDefaultValue.SelectedValue;
            }
            // A null text box value is stored as an empty string.
            WelteraBool.FieldHide=nullToEmpty(WelteraFieldHide.Text);            
        }
    }
}
