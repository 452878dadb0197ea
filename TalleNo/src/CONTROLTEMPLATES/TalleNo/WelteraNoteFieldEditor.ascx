<%@ Control Language="C#" Inherits="TalleNo.CONTROLTEMPLATES.TalleNo.WelteraNoteFieldEditor, TalleNo" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="dx" Namespace="DevExpress.Web.ASPxEditors" Assembly="DevExpress.Web" %>
<asp:Panel ID="panelEditor" runat="server">
<SharePoint:InputFormSection runat="server" Title="Additional Column Settings">
  <SharePoint:InputFormControl ID="inputFormControlWelteraNoteData" runat="server" LabelText="Number of lines for editing:">
    <dx:ASPxSpinEdit ID="welteraRowLen" runat="server" />
  </SharePoint:InputFormControl>
  <SharePoint:InputFormControl ID="inputFormControlWelteraNoteType" runat="server" LabelText="Type of text to allow:">
    <asp:RadioButtonList ID="NoteType" runat="server">
      <asp:ListItem Value="Plain">Plain text</asp:ListItem>
      <asp:ListItem Value="Rich">Rich text</asp:ListItem>
    </asp:RadioButtonList>
  </SharePoint:InputFormControl>
  <SharePoint:InputFormControl ID="inputFormControlWelteraNullText" runat="server" LabelText="Text shown when empty:">
    <dx:ASPxTextBox ID="WelteraNullText" runat="server" />
  </SharePoint:InputFormControl>
</SharePoint:InputFormSection>
</asp:Panel>
<asp:Panel ID="panelError" runat="server" CssClass="ms-error"><%= ExpiredMsg() %> <asp:Label ID="labelError" runat="server" /></asp:Panel>
