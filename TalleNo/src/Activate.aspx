<%@ Page Language="C#" Inherits="TalleNo.Activate, TalleNo" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%@ Register TagPrefix="TalleNo" TagName="SuccessMessage" Src="~/_controltemplates/15/TalleNo/SuccessMessageControl.ascx" %>
<%@ Register TagPrefix="TalleNo" TagName="ErrorMessage" Src="~/_controltemplates/15/TalleNo/ErrorMessageControl.ascx" %>
<html>
<head><title><asp:Literal ID="Literal1" runat="server" Text="$Resources:Activate_Title" /></title></head>
<body>
<form runat="server">
  <h1><asp:Literal ID="Literal2" runat="server" Text="$Resources:Activate_Title" /></h1>
  <TalleNo:SuccessMessage ID="simpleSuccess" runat="server" />
  <TalleNo:ErrorMessage ID="simpleError" runat="server" />
  <SharePoint:InputFormSection ID="InputFormSection1" runat="server" Title="$Resources:Activate_HardwareId" Description="$Resources:Activate_HardwareId_Desc" />
  <asp:TextBox ID="HardwareIdLiteral" runat="server" ReadOnly="true" Columns="60" />
  <SharePoint:InputFormSection ID="ActivationCodeSection" runat="server" Title="$Resources:Activate_Code" Description="$Resources:Activate_Code_Desc" />
  <p><asp:Literal ID="Literal4" runat="server" Text="$Resources:Activate_Code" /></p>
  <asp:TextBox ID="ActivationCodeTextBox" runat="server" MaxLength="27" Columns="30" />
  <asp:Button ID="SimpleActivateButton" runat="server" Text="$Resources:Activate_Button" />
  <asp:Button ID="BuyNowButton" runat="server" Text="$Resources:Activate_BuyNow" OnClientClick="return false;" />
  <p><asp:Literal ID="Literal5" runat="server" Text="$Resources:Activate_Help" /></p>
</form>
</body>
</html>
