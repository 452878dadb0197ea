<%@ Page Language="C#" %>
<%@ Register TagPrefix="wss" TagName="ListForm" Src="ListForm.ascx" %>
<%-- SharePoint's NewForm.aspx of a list, served at /Lists/<title>/NewForm.aspx: the list item form in New mode. --%>
<html>
<head><title>NewForm</title>
<script type="text/javascript" src="/_layouts/15/jquery.min.js"></script>
<script type="text/javascript" src="/_layouts/15/FormFunctions.js"></script></head>
<body><form runat="server"><wss:ListForm runat="server" /></form></body>
</html>
