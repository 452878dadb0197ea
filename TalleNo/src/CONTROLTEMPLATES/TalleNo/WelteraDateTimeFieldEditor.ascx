<%@ Control Language="C#" Inherits="TalleNo.CONTROLTEMPLATES.TalleNo.WelteraDateTimeFieldEditor, TalleNo" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="dx" Namespace="DevExpress.Web.ASPxEditors" Assembly="DevExpress.Web" %>
<asp:Panel ID="panelEditor" runat="server">
<SharePoint:InputFormSection runat="server" Title="Additional Column Settings">
  <SharePoint:InputFormControl ID="inputFormControlWelteraDateTimeFormat" runat="server" LabelText="Date and Time Format:">
    <asp:RadioButtonList ID="DateTimeFormat" runat="server">
      <asp:ListItem Value="DateOnly">Date Only</asp:ListItem>
      <asp:ListItem Value="DateTime">Date &amp; Time</asp:ListItem>
    </asp:RadioButtonList>
  </SharePoint:InputFormControl>
  <SharePoint:InputFormControl ID="inputFormControlWelteraDateTimeData" runat="server" LabelText="Default value:">
    <asp:RadioButtonList ID="DateTimeDefaultValue" runat="server">
      <asp:ListItem Value="">(None)</asp:ListItem>
      <asp:ListItem Value="[today]">Today's Date</asp:ListItem>
      <asp:ListItem Value="date">A fixed date:</asp:ListItem>
    </asp:RadioButtonList>
    <dx:ASPxDateEdit ID="ASPxDateTimeStatic" runat="server" />
  </SharePoint:InputFormControl>
</SharePoint:InputFormSection>
</asp:Panel>
<asp:Panel ID="panelError" runat="server" CssClass="ms-error"><%= ExpiredMsg() %> <asp:Label ID="labelError" runat="server" /></asp:Panel>
