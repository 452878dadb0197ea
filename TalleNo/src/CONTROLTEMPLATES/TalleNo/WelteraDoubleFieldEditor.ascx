<%@ Control Language="C#" Inherits="TalleNo.CONTROLTEMPLATES.TalleNo.WelteraDoubleFieldEditor, TalleNo" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="dx" Namespace="DevExpress.Web.ASPxEditors" Assembly="DevExpress.Web" %>
<asp:Panel ID="panelEditor" runat="server">
<SharePoint:InputFormSection runat="server" Title="Additional Column Settings">
  <SharePoint:InputFormControl ID="inputFormControlWelteraDoubleData" runat="server" LabelText="Minimum and maximum allowed value:">
    Min: <dx:ASPxSpinEdit ID="welteraMin" runat="server" />
    Max: <dx:ASPxSpinEdit ID="welteraMax" runat="server" />
  </SharePoint:InputFormControl>
  <SharePoint:InputFormControl ID="inputFormControl1" runat="server" LabelText="Number of decimal places:">
    <dx:ASPxSpinEdit ID="ASPxDecimalPlace" runat="server" />
    <asp:Label ID="Label1" runat="server" Text="(0 to 5)" />
  </SharePoint:InputFormControl>
  <SharePoint:InputFormControl ID="inputFormControlWelteraDoubleDefault" runat="server" LabelText="Default value:">
    <dx:ASPxSpinEdit ID="WelteraDefault" runat="server" />
  </SharePoint:InputFormControl>
</SharePoint:InputFormSection>
</asp:Panel>
<asp:Panel ID="panelError" runat="server" CssClass="ms-error"><%= ExpiredMsg() %> <asp:Label ID="labelError" runat="server" /></asp:Panel>
