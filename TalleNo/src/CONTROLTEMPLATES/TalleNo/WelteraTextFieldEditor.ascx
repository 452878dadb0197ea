<%@ Control Language="C#" Inherits="TalleNo.CONTROLTEMPLATES.TalleNo.WelteraTextFieldEditor, TalleNo" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="dx" Namespace="DevExpress.Web.ASPxEditors" Assembly="DevExpress.Web" %>
<asp:Panel ID="panelEditor" runat="server">
<SharePoint:InputFormSection runat="server" Title="Additional Column Settings">
  <SharePoint:InputFormControl ID="inputFormControlWelteraTextData" runat="server" LabelText="Maximum number of characters:">
    <dx:ASPxSpinEdit ID="welteraMaxLen" runat="server" />
  </SharePoint:InputFormControl>
  <SharePoint:InputFormControl ID="inputFormControlWelteraNullText" runat="server" LabelText="Text shown when empty:">
    <dx:ASPxTextBox ID="WelteraNullText" runat="server" />
  </SharePoint:InputFormControl>
  <SharePoint:InputFormControl ID="inputFormControlWelteraTextDefault" runat="server" LabelText="Default value:">
    <dx:ASPxTextBox ID="WelteraDefault" runat="server" />
  </SharePoint:InputFormControl>
  <SharePoint:InputFormControl ID="inputFormControlWelteraMask" runat="server" LabelText="Mask:">
    <dx:ASPxTextBox ID="WelteraMask" runat="server" />
  </SharePoint:InputFormControl>
  <SharePoint:InputFormControl ID="inputFormControlWelteraRegex" runat="server" LabelText="Regular expression:">
    <dx:ASPxTextBox ID="WelteraRegex" runat="server" />
  </SharePoint:InputFormControl>
  <SharePoint:InputFormControl ID="inputFormControlWelteraErrorText" runat="server" LabelText="Error text:">
    <dx:ASPxTextBox ID="WelteraErrorText" runat="server" />
  </SharePoint:InputFormControl>
</SharePoint:InputFormSection>
</asp:Panel>
<asp:Panel ID="panelError" runat="server" CssClass="ms-error"><%= ExpiredMsg() %> <asp:Label ID="labelError" runat="server" /></asp:Panel>
