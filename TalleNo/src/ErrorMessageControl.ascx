<%@ Control Language="C#" Inherits="TalleNo.ErrorMessageControl, TalleNo" %>
<asp:Panel ID="pError" runat="server" CssClass="ms-error">
  <h3 id="pHeader" runat="server">Error</h3>
  <asp:Label ID="lError" runat="server" />
</asp:Panel>
