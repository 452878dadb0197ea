<%@ Page Language="C#" %>
<%@ Register TagPrefix="wss" TagName="ListForm" Src="ListForm.ascx" %>
<%-- SharePoint's EditForm.aspx of a list, served at /Lists/<title>/EditForm.aspx: the list item form in Edit mode. --%>
<html>
<head><title>EditForm</title>
<script type="text/javascript" src="/_layouts/15/jquery.min.js"></script>
<script type="text/javascript" src="/_layouts/15/FormFunctions.js"></script></head>
<body><form runat="server"><wss:ListForm runat="server" /></form></body>
</html>
