<%@ Control Language="C#" %>
<%@ Import Namespace="System.Collections.Generic" %>
<%@ Import Namespace="System.Text.RegularExpressions" %>
<%@ Import Namespace="Microsoft.SharePoint" %>
<%@ Import Namespace="Microsoft.SharePoint.WebControls" %>
<%-- SharePoint's list item form, held by NewForm.aspx, EditForm.aspx and DispForm.aspx (served at
     /Lists/<title>/, see example/start): a row for each field of the request's list with the field's
     FieldRenderingControl in the form's mode (a field with none gets a plain text box). Save runs each
     control's Validate and, when all are valid, writes each value into the item, updates it and shows it
     (in a dialog, IsDlg=1, it closes the dialog with OK). --%>
<script runat="server">
    readonly List<BaseFieldControl> controls = new List<BaseFieldControl>();
    readonly Dictionary<string, TextBox> boxes = new Dictionary<string, TextBox>();
    SPListItem item;

    protected override void OnInit(EventArgs e)
    {
        base.OnInit(e);
        SPContext context = SPContext.Current;
        SPControlMode mode = context.FormContext.FormMode;
        item = context.ListItem;
        ListTitle.Text = HttpUtility.HtmlEncode(context.List.Title);
        foreach (SPField field in context.List.Fields)
        {
            if (field.Hidden || mode == SPControlMode.New && !field.ShowInNewForm)
                continue;
            Rows.Controls.Add(new LiteralControl("<tr><td class=\"ms-formlabel\"><h3 class=\"ms-standardheader\"><nobr>" + HttpUtility.HtmlEncode(field.Title)
                + (field.Required && mode != SPControlMode.Display ? "<span class=\"ms-formvalidation\"> *</span>" : "") + "</nobr></h3></td><td class=\"ms-formbody\">"));
            BaseFieldControl control = field.FieldRenderingControl;
            if (control != null)
            {
                control.ID = "Field_" + Regex.Replace(field.InternalName, "\\W", "_");
                controls.Add(control);
                Rows.Controls.Add(control);
            }
            else if (mode == SPControlMode.Display)
                Rows.Controls.Add(new LiteralControl(field.GetFieldValueAsHtml(item[field.InternalName])));
            else
            {
                TextBox box = new TextBox { ID = "Text_" + Regex.Replace(field.InternalName, "\\W", "_"), Text = field.GetFieldValueForEdit(item[field.InternalName]) };
                boxes.Add(field.InternalName, box);
                Rows.Controls.Add(box);
            }
            Rows.Controls.Add(new LiteralControl("</td></tr>"));
        }
        Save.Visible = mode != SPControlMode.Display;
        EditLink.Visible = mode == SPControlMode.Display;
        EditLink.NavigateUrl = "EditForm.aspx?ID=" + item.ID;
    }

    protected void Save_Click(object sender, EventArgs e)
    {
        bool valid = true;
        foreach (BaseFieldControl control in controls)
        {
            control.Validate();
            valid &= control.IsValid;
        }
        if (!valid)
            return;
        foreach (BaseFieldControl control in controls)
            control.UpdateFieldValueInItem();
        foreach (KeyValuePair<string, TextBox> box in boxes)
            item[box.Key] = box.Value.Text;
        item.Update();
        // A form in a dialog (IsDlg=1) closes it with OK.
        if (Request.QueryString["IsDlg"] == "1")
        {
            Page.ClientScript.RegisterStartupScript(GetType(), "commit", "window.frameElement.commitPopup();", true);
            return;
        }
        SPList list = item.ParentList;
        Response.Redirect(list.ParentWeb.ServerRelativeUrl.TrimEnd('/') + "/Lists/" + list.Title + "/DispForm.aspx?ID=" + item.ID);
    }
</script>
<h1><asp:Literal ID="ListTitle" runat="server" /></h1>
<table class="ms-formtable"><asp:PlaceHolder ID="Rows" runat="server" /></table>
<asp:Button ID="Save" runat="server" Text="Save" OnClick="Save_Click" />
<asp:HyperLink ID="EditLink" runat="server" Text="Edit item" />
