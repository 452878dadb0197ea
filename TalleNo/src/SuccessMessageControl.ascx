<%@ Control Language="C#" Inherits="TalleNo.SuccessMessageControl, TalleNo" %>
<asp:Panel ID="pSuccess" runat="server" CssClass="ms-success">
  <h3 id="pHeader" runat="server">Success</h3>
  <asp:Label ID="lMessage" runat="server" />
</asp:Panel>
