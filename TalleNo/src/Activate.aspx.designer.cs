namespace TalleNo
{
    public partial class Activate
    {
        protected global::Microsoft.SharePoint.WebControls.CssRegistration CssRegistration1;
        protected global::System.Web.UI.UpdatePanel SimpleActivateResultPanel;
        protected global::System.Web.UI.UserControl simpleSuccess;
        protected global::System.Web.UI.UserControl simpleError;
        protected global::System.Web.UI.WebControls.HiddenField CurrentTabHiddenField;
        protected global::System.Web.UI.WebControls.Panel ManualActivationPanel;
        protected global::System.Web.UI.WebControls.Literal Literal4;
        protected global::System.Web.UI.WebControls.Literal Literal5;
        protected global::System.Web.UI.UserControl InputFormSection1;
        protected global::System.Web.UI.UserControl InputFormControl1;
        protected global::System.Web.UI.WebControls.TextBox HardwareIdLiteral;
        protected global::System.Web.UI.UserControl ActivationCodeSection;
        protected global::System.Web.UI.UserControl ActivationCodeControl;
        protected global::System.Web.UI.WebControls.TextBox ActivationCodeTextBox;
        protected global::System.Web.UI.UserControl SimpleButtonSection;
        protected global::System.Web.UI.WebControls.Button SimpleActivateButton;
        protected global::System.Web.UI.WebControls.Button BuyNowButton;
        protected global::System.Web.UI.WebControls.Button Button2;
        protected global::System.Web.UI.UpdateProgress SimpleActivateProgress;
        protected global::System.Web.UI.WebControls.Literal Literal1;
        protected global::Microsoft.SharePoint.WebControls.EncodedLiteral EncodedLiteral1;
        protected global::Microsoft.SharePoint.WebControls.ClusteredDirectionalSeparatorArrow ClusteredDirectionalSeparatorArrow1;
        protected global::System.Web.UI.WebControls.Literal Literal2;
        protected global::Microsoft.SharePoint.WebControls.ListSiteMapPath CalsaVioContentMap;
    }
}
