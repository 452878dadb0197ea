<%@ Page Language="C#" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<%@ Import Namespace="Microsoft.SharePoint.WebControls" %>
<%-- SharePoint's column settings page: ?List=<title>&Field=<name> edits a column, ?List=<title>&Type=<type> adds one.
     It hosts the editor that the type's registration names as its FieldEditorUserControl. --%>
<script runat="server">
    SPList list;
    SPField field;
    string type;
    IFieldEditor editor;

    protected void Page_Init(object sender, EventArgs e)
    {
        list = SPContext.Current.List;
        if (Request.QueryString["Field"] != null)
            field = list.Fields.GetField(Request.QueryString["Field"]);
        type = field == null ? Request.QueryString["Type"] : field.TypeAsString;
        NewName.Visible = field == null;
        Control control = LoadControl(SPContext.Current.Web.FieldTypeDefinitionCollection[type].FieldEditorUserControl);
        editor = (IFieldEditor)control;
        control.ID = "Editor";
        EditorHolder.Controls.Add(control);
    }

    protected void Page_Load(object sender, EventArgs e)
    {
        editor.InitializeWithField(field);
    }

    protected void Save_Click(object sender, EventArgs e)
    {
        bool isNew = field == null;
        if (isNew)
            field = list.Fields.CreateNewField(type, ColumnName.Text);
        editor.OnSaveChange(field, isNew);
        if (isNew)
            list.Fields.Add(field);
        field.Update();
        Response.Redirect("FldEdit.aspx?List=" + Server.UrlEncode(list.Title) + "&Field=" + Server.UrlEncode(field.InternalName));
    }
</script>
<html>
<head><title>Change Column</title>
<script type="text/javascript" src="/_layouts/15/jquery.min.js"></script>
<script type="text/javascript" src="/_layouts/15/FormFunctions.js"></script></head>
<body>
<form runat="server">
  <h1><%= HttpUtility.HtmlEncode(list.Title) %>: <%= HttpUtility.HtmlEncode(field == null ? "new " + type + " column" : field.Title) %></h1>
  <asp:Panel ID="NewName" runat="server">Column name: <asp:TextBox ID="ColumnName" runat="server" /></asp:Panel>
  <asp:PlaceHolder ID="EditorHolder" runat="server" />
  <asp:Button ID="Save" runat="server" Text="OK" OnClick="Save_Click" />
</form>
</body>
</html>
