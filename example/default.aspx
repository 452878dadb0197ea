<%@ Page Language="C#" %>
<%@ Register TagPrefix="CalsaVio" Namespace="CalsaVio.Core" Assembly="CalsaVio" %>
<%@ Register TagPrefix="TalleNo" TagName="WarningBar" Src="~/_controltemplates/15/WarningBar.ascx" %>
<%-- The home page: the master page's part, with the site actions menu and the warning bar. --%>
<html>
<head><title>Weltera example site</title></head>
<body>
<form runat="server">
  <div id="siteactions"><CalsaVio:SiteActionCode runat="server" /></div>
  <TalleNo:WarningBar runat="server" />
  <h1>Weltera example site</h1>
</form>
</body>
</html>
