<%@ Page Language="C#" %>
<%@ Register TagPrefix="wss" TagName="ListForm" Src="ListForm.ascx" %>
<%-- SharePoint's DispForm.aspx of a list, served at /Lists/<title>/DispForm.aspx: the list item form in Display mode. --%>
<html>
<head><title>DispForm</title>
<script type="text/javascript" src="/_layouts/15/jquery.min.js"></script>
<script type="text/javascript" src="/_layouts/15/FormFunctions.js"></script></head>
<body><form runat="server"><wss:ListForm runat="server" /></form></body>
</html>
