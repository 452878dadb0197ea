using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;


namespace TalleNo.CONTROLTEMPLATES.TalleNo
{
    /// <summary>
    /// Editor form for the multiple-choice field; it fills the form from the field and writes the
    /// values back when saved.
    /// </summary>
    public class WelteraMultiChoiceFieldEditor : baseFieldEditor, IFieldEditor
    {
        protected WelteraMultiChoiceField WelteraChoice;
        protected Panel panelEditor;
        protected UserControl inputFormControlWelteraChoiceData;
        protected TextBox WELTERAMemoData;
        protected UserControl inputFormControlWelteraChoiceDefault;
        protected TextBox WelteraDefault;
        protected Panel panelError;
        protected Label labelError;

        public bool DisplayAsNewSection
        {
            get { return false; }
        }

        public void InitializeWithField(SPField field)
        {
            EnsureChildControls();

            WelteraChoice = field as WelteraMultiChoiceField;

            // Only fills controls on first load, so a postback keeps what the user has typed.
            if (!IsPostBack)
            {
                // Set Data to default
                WELTERAMemoData.Text = "Enter Choice #1" + Environment.NewLine + "Enter Choice #2"
                    + Environment.NewLine + "Enter Choice #3";

                //if user has entered data for the choice, use that instaed of default
                if (WelteraChoice != null)
                {
                    // The placeholder choices stay unless the field already has stored choice
                    // data.
                    if (!string.IsNullOrEmpty(WelteraChoice.MemoData))
                        WELTERAMemoData.Text = WelteraChoice.MemoData;

                    if (!string.IsNullOrEmpty(WelteraChoice.DefaultValue))
                        WelteraDefault.Text = WelteraChoice.DefaultValue;
                }
            }
        }

        /// <summary>
        /// Assumes the field passed in is a WelteraMultiChoiceField; any other type gives a null
        /// reference on the next assignment.
        /// </summary>
        public void OnSaveChange(SPField field, bool isNewField)
        {
            //Get current field
            WelteraChoice = field as WelteraMultiChoiceField;

            //Save Default
            WelteraChoice.DefaultValue = nullToEmpty(WelteraDefault.Text);

            //Save Data
            WelteraChoice.MemoData = WELTERAMemoData.Text;
        }
    }
}
