<%@ Control Language="C#" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="dx" Namespace="DevExpress.Web.ASPxGridLookup" Assembly="DevExpress.Web" %>
<%@ Register TagPrefix="dx" Namespace="DevExpress.Web.ASPxEditors" Assembly="DevExpress.Web" %>
<%@ Register TagPrefix="TalleNo" Namespace="TalleNo.DataSource" Assembly="TalleNo" %>
<%-- The LookupPlus column's rendering template (LookupPlusFieldControl's DefaultTemplateName): the
     target list's rows in a grid lookup, its close button, and the add-new-item link. --%>
<SharePoint:RenderingTemplate ID="LookupPlusFieldControl" runat="server">
  <Template>
    <TalleNo:WelteraDataSource ID="AZUxDataSource" runat="server" />
    <dx:ASPxGridLookup ID="AZUxGridLookup" runat="server" DataSourceID="AZUxDataSource">
      <Templates><StatusBar><dx:ASPxButton ID="AZUxCloseBtn" runat="server" /></StatusBar></Templates>
    </dx:ASPxGridLookup>
    <dx:ASPxHyperLink ID="AZUxHyperLink" runat="server" />
  </Template>
</SharePoint:RenderingTemplate>
