<%@ Control Language="C#" Inherits="TalleNo.CONTROLTEMPLATES.TalleNo.WelteraMultiChoiceFieldEditor, TalleNo" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<asp:Panel ID="panelEditor" runat="server">
<SharePoint:InputFormSection runat="server" Title="Additional Column Settings">
  <SharePoint:InputFormControl ID="inputFormControlWelteraChoiceData" runat="server" LabelText="Type each choice on a separate line:">
    <asp:TextBox ID="WELTERAMemoData" runat="server" TextMode="MultiLine" Rows="6" />
  </SharePoint:InputFormControl>
  <SharePoint:InputFormControl ID="inputFormControlWelteraChoiceDefault" runat="server" LabelText="Default value:">
    <asp:TextBox ID="WelteraDefault" runat="server" />
  </SharePoint:InputFormControl>
</SharePoint:InputFormSection>
</asp:Panel>
<asp:Panel ID="panelError" runat="server" CssClass="ms-error"><%= ExpiredMsg() %> <asp:Label ID="labelError" runat="server" /></asp:Panel>
