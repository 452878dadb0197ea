namespace TalleNo.CONTROLTEMPLATES.TalleNo
{
    public partial class WelteraDateTimeFieldEditor
    {
        protected global::System.Web.UI.WebControls.Panel panelEditor;
        protected global::System.Web.UI.UserControl inputFormControlWelteraDateTimeFormat;
        protected global::System.Web.UI.WebControls.RadioButtonList DateTimeFormat;
        protected global::System.Web.UI.UserControl inputFormControlWelteraDateTimeData;
        protected global::System.Web.UI.WebControls.RadioButtonList DateTimeDefaultValue;
        protected global::DevExpress.Web.ASPxEditors.ASPxDateEdit ASPxDateTimeStatic;
        protected global::System.Web.UI.WebControls.Panel panelError;
        protected global::System.Web.UI.WebControls.Label labelError;
    }
}
