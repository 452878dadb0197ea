namespace TalleNo.CONTROLTEMPLATES.TalleNo
{
    public partial class WelteraBooleanFieldEditor
    {
        protected global::System.Web.UI.WebControls.Panel panelEditor;
        protected global::System.Web.UI.UserControl inputFormControlWelteraBooleanData;
        protected global::System.Web.UI.WebControls.DropDownList BoolDefaultValue;
        protected global::System.Web.UI.UserControl inputFormControlWelteraBoolFieldHide;
        protected global::System.Web.UI.WebControls.TextBox WelteraFieldHide;
        protected global::System.Web.UI.WebControls.Panel panelError;
        protected global::System.Web.UI.WebControls.Label labelError;
    }
}
