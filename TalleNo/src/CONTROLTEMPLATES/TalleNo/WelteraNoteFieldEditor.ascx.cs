/*
 * Edits the settings of a WelteraNoteField on a SharePoint field-settings page. On the first
 * request, InitializeWithField copies the field's placeholder text, line count and plain-or-rich
 * mode into the controls. OnSaveChange writes the controls back to the field it is passed. Later
 * postbacks leave the controls alone, so the user's edits last until they are saved.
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
    public class WelteraNoteFieldEditor : baseFieldEditor, IFieldEditor
    {
        protected Panel panelEditor;
        protected UserControl inputFormControlWelteraNoteData;
        protected ASPxSpinEdit welteraRowLen;
        protected UserControl inputFormControlWelteraNoteType;
        protected RadioButtonList NoteType;
        protected UserControl inputFormControlWelteraNullText;
        protected ASPxTextBox WelteraNullText;
        protected Panel panelError;
        protected Label labelError;
        protected WelteraNoteField welteraNote;

        public bool DisplayAsNewSection
        {
            get { return false; }
        }

        public void InitializeWithField(SPField field)
        {
            EnsureChildControls();
            welteraNote = field as WelteraNoteField;

            CssRegistration.Register("/_layouts/15/styles/calsavio.css", false);

            if (!IsPostBack)
            {
                // Index 0 stands for plain text and 1 for rich text; plain is preselected and is
                // replaced only when the field reports RichText.
                NoteType.SelectedIndex = 0;

                if (welteraNote != null)
                {
                    if (!string.IsNullOrEmpty(welteraNote.NullText))
                        WelteraNullText.Text = welteraNote.NullText;

                    welteraRowLen.Value = welteraNote.NumberOfLines;

                    if (welteraNote.RichText)
                        NoteType.SelectedIndex = 1;
                }

            }
        }

        public void OnSaveChange(SPField field, bool isNewField)
        {
            //Get current field
            welteraNote = field as WelteraNoteField;

            // Any selection other than index 0 is saved as rich text, and that includes no
            // selection (-1).
            if (NoteType.SelectedIndex == 0)
                welteraNote.RichText = false;
            else
                welteraNote.RichText = true;

            // An empty spin edit leaves the field's stored line count unchanged.
            if (HasValue(welteraRowLen.Value))
                welteraNote.NumberOfLines = Convert.ToInt32(welteraRowLen.Value);

            //Save Null Text
            welteraNote.NullText = nullToEmpty(WelteraNullText.Text);
        }
    }
}
