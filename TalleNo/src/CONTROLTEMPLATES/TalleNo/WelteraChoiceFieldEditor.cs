/*
 * Edits the settings of a custom SharePoint choice field: the choice list text, drop-down or
 * radio-button format, default value and tooltip. SharePoint calls InitializeWithField to fill the
 * controls from the field, and on save calls OnSaveChange to copy the control values back onto the
 * field object. Both methods share the WelteraChoice reference, and each sets it only while it is
 * still null. Controls are filled only on the first request, so on a postback the values the user
 * typed stay in place.
 */
using Microsoft.SharePoint.WebControls;
using System;
using System.Web.UI.WebControls;
using System.Web.UI;
using Microsoft.SharePoint.WebPartPages;
using System.Web.UI.HtmlControls;
using DevExpress.Web.ASPxEditors;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using System.Web.Security;
using System.Xml.Serialization;
using System.ComponentModel;

namespace TalleNo.CONTROLTEMPLATES.TalleNo
{
    /// <summary>
    /// Summary description for WelteraChoiceField.
    /// </summary>
    public class WelteraChoiceFieldEditor : baseFieldEditor, IFieldEditor
    {
        #region Web Form Designer generated code
        protected System.Web.UI.WebControls.Panel panelEditor;
        protected System.Web.UI.UserControl inputFormControlWelteraChoiceData;
        protected System.Web.UI.WebControls.TextBox WELTERAMemoData;
        protected System.Web.UI.UserControl inputFormControlWelteraDisplayChoice;
        protected System.Web.UI.WebControls.RadioButtonList DisplayChoice;
        protected System.Web.UI.UserControl inputFormControlWelteraChoiceDefault;
        protected System.Web.UI.WebControls.TextBox WelteraDefault;
        protected System.Web.UI.UserControl inputFormControlWelteraNullText;
        protected DevExpress.Web.ASPxEditors.ASPxTextBox WelteraToolTip;
        protected System.Web.UI.WebControls.Panel panelError;
        protected System.Web.UI.WebControls.Label labelError;
        /// <summary>
        /// Shared by the two IFieldEditor methods. Because they assign it only when null, the first
        /// field passed in is the one edited for the life of this control. It stays null if that
        /// field is not a WelteraChoiceField.
        /// </summary>
        protected WelteraChoiceField WelteraChoice;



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
            // The child controls must exist before the text boxes and list below are read or
            // written.
            EnsureChildControls();
           
            CssRegistration.Register("/_layouts/15/styles/weltera-point.css"); 

            if (WelteraChoice == null)
            {
                WelteraChoice = field as WelteraChoiceField;
            }

            if (!this.IsPostBack)
            {
                // Index 0 is the drop-down entry and index 1 the radio-button entry, and
                // OnSaveChange uses the same mapping.
                this.DisplayChoice.SelectedIndex = 0;
                //建立預設選項
                this.WELTERAMemoData.Text = "Enter Choice #1"  + System.Environment.NewLine ;
                this.WELTERAMemoData.Text = this.WELTERAMemoData.Text  + "Enter Choice #2" + System.Environment.NewLine;
                this.WELTERAMemoData.Text = this.WELTERAMemoData.Text  + "Enter Choice #3";
                if (WelteraChoice != null)
                {
                  
                    // The stored choice text replaces the three sample lines only when it is
                    // non-empty, so a field with empty MemoData still opens with the samples.
                    if (!string.IsNullOrEmpty(WelteraChoice.MemoData))
                    {
                        this.WELTERAMemoData.Text = WelteraChoice.MemoData;
                    }

                    // Any format other than RadioButtons keeps the drop-down selection made above.
                    if (WelteraChoice.EditFormat == SPChoiceFormatType.RadioButtons)
                    {
                        this.DisplayChoice.SelectedIndex = 1;
                    }

                    if (!string.IsNullOrEmpty(WelteraChoice.DefaultValue))
                    {
                        this.WelteraDefault.Text = WelteraChoice.DefaultValue;
                    }
                    if (!string.IsNullOrEmpty(WelteraChoice.ToolTip))
                    {
                        this.WelteraToolTip.Text = WelteraChoice.ToolTip;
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
            //把預設值帶入後端資料庫

            if (WelteraChoice == null)
            {
                // The field passed in is used only when InitializeWithField did not already set
                // WelteraChoice.
                WelteraChoice = field as WelteraChoiceField;
            }

            // The default value and tooltip pass through nullToEmpty, while MemoData below is
            // copied straight from the text box.
            WelteraChoice.DefaultValue = nullToEmpty(WelteraDefault.Text);

            // Only index 1 gives radio buttons. Index 0, or -1 when nothing is selected, saves
            // Dropdown.
            if (this.DisplayChoice.SelectedIndex == 1)
            {
                WelteraChoice.EditFormat = SPChoiceFormatType.RadioButtons;
            }
            else
            {
                WelteraChoice.EditFormat = SPChoiceFormatType.Dropdown;
            }

            //把DisplayChoice SelectedIndex(0 Drop-Down; 1 Radio Button)存到欄位屬性中的EditFormat
            WelteraChoice.MemoData = this.WELTERAMemoData.Text;
            WelteraChoice.ToolTip = nullToEmpty(this.WelteraToolTip.Text);

  

        }
        #endregion
    }
}
