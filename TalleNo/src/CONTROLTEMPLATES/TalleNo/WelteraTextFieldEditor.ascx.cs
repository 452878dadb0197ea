/*
 * Edits the settings of a WelteraTextField on a SharePoint field-settings page. On the first
 * request, InitializeWithField copies the field's maximum length, placeholder text, default value,
 * error text, input mask and regular expression into the DevExpress boxes. OnSaveChange reads the
 * boxes back into the field it is passed. Each method takes its field from the caller, so
 * welteraText is reassigned on every call.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using DevExpress.Web.ASPxEditors;

namespace TalleNo.CONTROLTEMPLATES.TalleNo
{
    public class WelteraTextFieldEditor : baseFieldEditor, IFieldEditor
    {
        /// <summary>
        /// Both methods set this from the field they receive; it is null when that field is not a
        /// WelteraTextField.
        /// </summary>
        private WelteraTextField welteraText;
        protected Panel panelEditor;
        protected UserControl inputFormControlWelteraTextData;
        protected ASPxSpinEdit welteraMaxLen;
        protected UserControl inputFormControlWelteraNullText;
        protected ASPxTextBox WelteraNullText;
        protected UserControl inputFormControlWelteraTextDefault;
        protected ASPxTextBox WelteraDefault;
        protected UserControl inputFormControlWelteraMask;
        protected ASPxTextBox WelteraMask;
        protected UserControl inputFormControlWelteraErrorText;
        protected ASPxTextBox WelteraErrorText;
        protected UserControl inputFormControlWelteraRegex;
        protected ASPxTextBox WelteraRegex;
        protected Panel panelError;
        protected Label labelError;

        public bool DisplayAsNewSection
        {
            get { return false; }
        }

        public void InitializeWithField(SPField field)
        {
            EnsureChildControls();

            // This runs on every request, postbacks included, so the page keeps the stylesheet.
            CssRegistration.Register("/_layouts/15/styles/calsavio.css", false);

            welteraText = field as WelteraTextField;

            // On a postback, or for a field of another type, loading is skipped, so the boxes keep
            // their posted or markup values.
            if (!Page.IsPostBack && welteraText != null)
            {
                // Max length is copied unconditionally; on save, an emptied spin edit yields null,
                // which Convert.ToInt32 turns into 0.
                welteraMaxLen.Value = welteraText.MaxLength;

                // Empty settings are skipped, so a box keeps whatever text its markup gives it
                // instead of being blanked.
                if (!string.IsNullOrEmpty(welteraText.NullText))
                    WelteraNullText.Text = welteraText.NullText;

                if (!string.IsNullOrEmpty(welteraText.DefaultValue))
                {
                    WelteraDefault.Value = welteraText.DefaultValue;
                }

                if (!string.IsNullOrEmpty(welteraText.ErrorText))
                {
                    WelteraErrorText.Value = welteraText.ErrorText;
                }

                if (!string.IsNullOrEmpty(welteraText.Mask))
                {
                    WelteraMask.Value = welteraText.Mask;
                }

                if (!string.IsNullOrEmpty(welteraText.Regex))
                {
                    WelteraRegex.Value = welteraText.Regex;
                }

            }
        }

        /// <summary>
        /// Every setting is overwritten on save, and an empty box stores an empty string; the field
        /// must be a WelteraTextField or the first assignment throws.
        /// </summary>
        public void OnSaveChange(SPField field, bool isNewField)
        {
            //Get current field
            welteraText = field as WelteraTextField;

            //Save Max Length
            welteraText.MaxLength = Convert.ToInt32(welteraMaxLen.Value);


            //Save Null Text
            welteraText.NullText = nullToEmpty(WelteraNullText.Text);

            //Save Default
            welteraText.DefaultValue = nullToEmpty(WelteraDefault.Text);

            //Save Regex
            welteraText.Regex = nullToEmpty(WelteraRegex.Text);

            //Save Mask
            welteraText.Mask = nullToEmpty(WelteraMask.Text);

            //Save Error Text
            welteraText.ErrorText = nullToEmpty(WelteraErrorText.Text);
        }
    }
}
