<%@ Control Language="C#" Inherits="TalleNo.CONTROLTEMPLATES.TalleNo.WelteraChoiceFieldEditor, TalleNo" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="dx" Namespace="DevExpress.Web.ASPxEditors" Assembly="DevExpress.Web" %>
<asp:Panel ID="panelEditor" runat="server">
<SharePoint:InputFormSection runat="server" Title="Additional Column Settings">
  <SharePoint:InputFormControl ID="inputFormControlWelteraChoiceData" runat="server" LabelText="Type each choice on a separate line:">
    <asp:TextBox ID="WELTERAMemoData" runat="server" TextMode="MultiLine" Rows="6" />
  </SharePoint:InputFormControl>
  <SharePoint:InputFormControl ID="inputFormControlWelteraDisplayChoice" runat="server" LabelText="Display choices using:">
    <asp:RadioButtonList ID="DisplayChoice" runat="server">
      <asp:ListItem Value="Dropdown">Drop-Down Menu</asp:ListItem>
      <asp:ListItem Value="RadioButtons">Radio Buttons</asp:ListItem>
    </asp:RadioButtonList>
  </SharePoint:InputFormControl>
  <SharePoint:InputFormControl ID="inputFormControlWelteraChoiceDefault" runat="server" LabelText="Default value:">
    <asp:TextBox ID="WelteraDefault" runat="server" />
  </SharePoint:InputFormControl>
  <SharePoint:InputFormControl ID="inputFormControlWelteraNullText" runat="server" LabelText="Tooltip:">
    <dx:ASPxTextBox ID="WelteraToolTip" runat="server" />
  </SharePoint:InputFormControl>
</SharePoint:InputFormSection>
</asp:Panel>
<asp:Panel ID="panelError" runat="server" CssClass="ms-error"><%= ExpiredMsg() %> <asp:Label ID="labelError" runat="server" /></asp:Panel>
