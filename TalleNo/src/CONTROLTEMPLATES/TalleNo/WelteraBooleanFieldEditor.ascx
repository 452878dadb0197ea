<%@ Control Language="C#" Inherits="TalleNo.CONTROLTEMPLATES.TalleNo.WelteraBooleanFieldEditor, TalleNo" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<asp:Panel ID="panelEditor" runat="server">
<SharePoint:InputFormSection runat="server" Title="Additional Column Settings">
  <SharePoint:InputFormControl ID="inputFormControlWelteraBooleanData" runat="server" LabelText="Default value:">
    <asp:DropDownList ID="BoolDefaultValue" runat="server">
      <asp:ListItem Value="1">Yes</asp:ListItem>
      <asp:ListItem Value="0">No</asp:ListItem>
    </asp:DropDownList>
  </SharePoint:InputFormControl>
  <SharePoint:InputFormControl ID="inputFormControlWelteraBoolFieldHide" runat="server" LabelText="Columns shown only when checked (separated by ;):">
    <asp:TextBox ID="WelteraFieldHide" runat="server" />
  </SharePoint:InputFormControl>
</SharePoint:InputFormSection>
</asp:Panel>
<asp:Panel ID="panelError" runat="server" CssClass="ms-error"><%= ExpiredMsg() %> <asp:Label ID="labelError" runat="server" /></asp:Panel>
