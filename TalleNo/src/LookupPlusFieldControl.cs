/*
 * Renders a lookup field as a DevExpress grid lookup fed by a WelteraDataSource, with single or
 * multiple selection. CreateChildControls finds the template's controls and configures the grid,
 * the data source's list, web, view and query, and the displayed columns. It also sets up an
 * add-new dialog link and, for cascading fields, client script that rebinds through
 * WelteraCtrl_CustomCallback. The WebUrl getter opens a foreign web into m_webForeign, which
 * ListID reuses and CreateChildControls closes once the list is resolved. Value reads the focused
 * row's key, and SetFieldControlValue turns a stored lookup value back into a focused row.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.Security;

using DevExpress.Web.ASPxGridLookup;
using TalleNo.DataSource;
using DevExpress.Web.ASPxEditors;
using CalsaVio.Core;
using System.Linq;
using DevExpress.Web.ASPxGridView;

namespace TalleNo
{
    public class LookupPlusFieldControl : BaseWelteraFieldControl
    {
        /// <summary>
        /// ID of the grid lookup in the rendering template; CreateChildControls throws if the
        /// template lacks it.
        /// </summary>
        readonly string ServerControl = "AZUxGridLookup";
        /// <summary>
        /// Key column used when the field names no primary field.
        /// </summary>
        readonly string KeyField = "ID";
        /// <summary>
        /// Display column used when the field names no lookup field.
        /// </summary>
        readonly string defaultField = "Title";
        protected string ListUrl = "";
        /// <summary>
        /// Splits OtherColumns and MasterCascadeList, and joins field reference and key in the
        /// bind:field,key callback parameter.
        /// </summary>
        protected readonly char separator = ',';
        /// <summary>
        /// Separates a column name from its caption in an OtherColumns entry such as Price:Unit
        /// price.
        /// </summary>
        protected readonly char iSeparator = ':';
        /// <summary>
        /// Caption that marks the checkbox column, so GridView_DataBound can tell it was already
        /// added.
        /// </summary>
        private const string selcolCaption = "#";
        protected ASPxGridLookup WelteraDropDown = null;
        /// <summary>
        /// Opened by the WebUrl getter when the lookup list lives in another web.
        /// CreateChildControls closes and clears it.
        /// </summary>
        protected SPWeb m_webForeign = null;
        protected WelteraDataSource ds;

        protected override void CreateChildControls()
        {
            // A cached field value needs only the base rendering, so no grid is configured.
            if (IsFieldValueCached) { base.CreateChildControls(); return; }
            if (Field != null)
            {
                base.CreateChildControls();
                // Display mode uses the base rendering alone; the grid is set up only for edit and
                // new forms.
                if (ControlMode != SPControlMode.Display)
                {
                    LookupPlusField lField = (LookupPlusField)Field;
                    WelteraDropDown = (ASPxGridLookup)this.TemplateContainer.FindControl(ServerControl);
                    ds = (WelteraDataSource)this.TemplateContainer.FindControl("AZUxDataSource");
                    ASPxHyperLink addNewLink = (ASPxHyperLink)this.TemplateContainer.FindControl("AZUxHyperLink");
                    ASPxButton closeButton = null;
                    if (WelteraCtrl != null) closeButton = (ASPxButton)WelteraCtrl.GridView.FindStatusBarTemplateControl("AZUxCloseBtn");

                    if (WelteraDropDown == null)
                    {
                        // Control that required for this fieldcontrol - is missed. This control is either default one, defined
                        // in this fieldcontrol assembly, or custom one, specified in the field definition
                        throw new ArgumentException(SPResource.GetString("InvalidControlTemplate", this.ServerControl));
                    }

                    WelteraCtrl.TabIndex = TabIndex;
                    WelteraCtrl.CssClass = this.CssClass;

                    WelteraCtrl.ToolTip = SPHttpUtility.NoEncode(lField.Title);
                    WelteraCtrl.TextFormatString = "{0}";
                    // Joins the texts of several selected rows when multiple selection is on.
                    WelteraCtrl.MultiTextSeparator = ", ";

                    // Opens the drop-down as soon as the editor gets focus.
                    WelteraCtrl.ClientSideEvents.GotFocus = "function(s,e) { s.ShowDropDown(); }";

                    if (lField.AllowMultipleValues)
                    {
                        WelteraCtrl.SelectionMode = GridLookupSelectionMode.Multiple;
                    }
                    else WelteraCtrl.SelectionMode = GridLookupSelectionMode.Single;

                    if (ds != null)
                    {
                        // The grid keys rows by KeyID and previews ShowField; both are resolved
                        // once and cached.
                        WelteraCtrl.KeyFieldName = KeyID;
                        WelteraCtrl.GridView.KeyFieldName = WelteraCtrl.KeyFieldName;
                        WelteraCtrl.GridView.PreviewFieldName = ShowField;
                        WelteraCtrl.GridView.SettingsPager.PageSize = 50;
                        // Scripts built below address the control by its ClientID, so the client
                        // instance name must match it.
                        WelteraCtrl.ClientInstanceName = WelteraCtrl.ClientID;
                        WelteraCtrl.GridView.Width = 450;
                        WelteraCtrl.GridView.Settings.ShowFilterRow = true;
                        WelteraCtrl.GridView.Settings.ShowStatusBar = GridViewStatusBarMode.Visible;
                        WelteraCtrl.GridView.SettingsBehavior.AllowFocusedRow = true;
                        WelteraCtrl.GridView.Settings.VerticalScrollBarStyle = GridViewVerticalScrollBarStyle.Standard;
                        WelteraCtrl.GridView.Settings.VerticalScrollBarMode = DevExpress.Web.ASPxClasses.ScrollBarMode.Visible;

                        ds.AllowDelete = true; ds.AllowInsert = true; ds.AllowUpdate = true;
                        // An empty view or query leaves the data source's own setting in place.
                        if (!string.IsNullOrEmpty(lField.ListViewFilter))
                            ds.ViewName = lField.ListViewFilter;

                        if (!string.IsNullOrEmpty(lField.QueryFilterAsString))
                            ds.QueryString = SPHttpUtility.HtmlDecode(lField.QueryFilterAsString);

                        // For the current web the list is read in the page's context. ListUrl
                        // becomes the list's new-item form, which the add-new link opens.
                        if (lField.LookupWebId == this.Web.ID)
                        {
                            ds.InitialisationMode = InitialisationMode.UseCurrentContext;
                            ds.ListId = ListID;
                            ListUrl = Config.GetRootSite(this.Web.Url) + Web.Lists[new Guid(ds.ListId)].DefaultNewFormUrl;
                        }
                        else
                        {
                            ds.InitialisationMode = InitialisationMode.UseExplicitServerUrl;
                            ds.WebSiteUrl = WebUrl;
                            ds.ListId = ListID;
                            // WebUrl must be read first, on the line above, because reading it
                            // opens m_webForeign; if that web could not be opened, m_webForeign
                            // stays null here and the list is taken from the current web, as
                            // WebUrl and ListID fall back to it.
                            SPWeb listWeb = m_webForeign ?? Web;
                            ListUrl = Config.GetRootSite(listWeb.Url) + listWeb.Lists[new Guid(ds.ListId)].DefaultNewFormUrl;
                        }

                        // Registered on every request so PerformCallback calls from the add-new
                        // dialog and the cascade script reach the server.
                        WelteraCtrl.GridView.CustomCallback += new ASPxGridViewCustomCallbackEventHandler(WelteraCtrl_CustomCallback);

                        // cmd is what the add-new dialog posts after OK. bind rebinds the grid.
                        // none matches no branch of WelteraCtrl_CustomCallback, so a new item
                        // leaves a cascading child as it is.
                        string cmd = "bind";
                        if (!string.IsNullOrEmpty(lField.cascadeList) && !string.IsNullOrEmpty(lField.MasterCascadeList))
                        {
                            // A cascading child starts unbound: it loads rows only after the
                            // master lookup changes and posts "bind:<cascadeList>,<key>" back to
                            // WelteraCtrl_CustomCallback.
                            cmd = "none";
                            // The first comma-separated entry of MasterCascadeList is matched
                            // exactly against the form's label texts. The script takes the id of a
                            // table nested two levels inside that label's row as the master
                            // control's client name.
                            string mlID = lField.MasterCascadeList.Split(separator)[0];
                            string clientMasterIdjs = string.Format(" var masterLookUpId = parentLookUpListId(\"{0}\");  ", mlID);
                            clientMasterIdjs += " function parentLookUpListId(c) { return $(\".ms-formlabel h3 nobr\").filter(function() { var thisText = $.trim($(this).clone().children().remove().end().text()); return thisText.indexOf(c) === 0 && thisText.length === c.length;  }).closest(\"tr\").find('table').find('table').attr(\"id\"); }  ";

                            // When the master is found, the child's input is disabled and its
                            // drop-down button hidden at init. Each change of the master
                            // re-enables both, and sends the master's key only when a master row
                            // is focused.
                            WelteraCtrl.ClientSideEvents.Init = @"function (s, e) { " + clientMasterIdjs + 
                                @" if(masterLookUpId!=null && masterLookUpId!=""undefined""){ eval(masterLookUpId).ValueChanged.AddHandler( function (s, e) { if(s.GetGridView().GetFocusedRowIndex()>=0) s.GetGridView().GetRowValues(s.GetGridView().GetFocusedRowIndex(), s.keyFieldName, OnGetRowValues); function OnGetRowValues(values) { "
                                + WelteraCtrl.ClientID
                                + @".GetGridView().PerformCallback('bind:" + lField.cascadeList
                                + @separator
                                + @"'+values+''); };  $(""#" + WelteraCtrl.ClientID + @""").find(""input"").removeAttr(""disabled""); $(""#" + WelteraCtrl.ClientID + @"_B-1"").removeAttr(""style""); } ); $(""#""+s.name).find(""input"").attr(""disabled"", ""disabled""); $(""#""+s.name+'_B-1').attr(""style"",""display:none;""); } }";
                        }

                        // The link is set up only when the template has it and a new-item form URL
                        // was found.
                        if (addNewLink != null && !string.IsNullOrEmpty(ListUrl))
                        {
                            uint lcid = (this.Web == null ? 1033 : this.Web.Language);
                            if (string.IsNullOrEmpty(lField.AddNewItem))
                                addNewLink.Text = new Localization().Trans("$resources:CreateItem", "WELTERA.LookupField", lcid);
                            else addNewLink.Text = lField.AddNewItem;
                            // void(0) keeps the link from navigating. Its click opens the list's
                            // new form in a SharePoint modal dialog and, on OK, sends cmd so the
                            // grid can show the new item.
                            addNewLink.NavigateUrl = "javascript:void(0);";
                            addNewLink.ClientSideEvents.Click = @"function (s, e) {
              var dialogOptions = SP.UI.$create_DialogOptions();
              dialogOptions.url = '" + ListUrl + @"?DisableRedirect=true';
              dialogOptions.width = 750; 
              dialogOptions.height = 700; 
              dialogOptions.dialogReturnValueCallback = Function.createDelegate(null, function (strReturnValue, target) {
                  if (strReturnValue === SP.UI.DialogResult.OK) {
                      " + WelteraCtrl.ClientID + ".GetGridView().PerformCallback('" + cmd + @"');
                  }
                  if (strReturnValue === SP.UI.DialogResult.cancel) {
                  }
              });
              SP.UI.ModalDialog.showModalDialog(dialogOptions);
          }";
                        }

                        if (closeButton != null)
                        {
                            // Submit behavior is off, so the button only confirms the selection
                            // and closes the drop-down on the client, without a postback.
                            closeButton.Text = "Close";
                            closeButton.UseSubmitBehavior = false;
                            closeButton.ClientSideEvents.Click = string.Format("function(s, e){{ {0}.ConfirmCurrentSelection(); {0}.HideDropDown(); }}",
                        this.WelteraCtrl.ClientInstanceName);
                        }

                        // Both events reapply column visibility; DataBound also adds the select
                        // column in multiple mode.
                        WelteraCtrl.GridView.DataBinding += new EventHandler(GridView_DataBinding);
                        WelteraCtrl.GridView.DataBound += new EventHandler(GridView_DataBound);

                        // Fields are rebuilt in this order: the key, only when it differs from the
                        // display field and ShowPKey is set; then the display field; then
                        // OtherColumns.
                        ds.Fields.Clear();
                        if (this.WelteraCtrl.GridView.PreviewFieldName != this.WelteraCtrl.GridView.KeyFieldName && lField.ShowPKey)
                        {
                            ds.Fields.Add(new Field(this.WelteraCtrl.GridView.KeyFieldName));
                            IsIdkeyVisible = true;
                        }
                        ds.Fields.Add(new Field(this.WelteraCtrl.GridView.PreviewFieldName));

                        if (!string.IsNullOrEmpty(lField.OtherColumns))
                        {
                            string[] columns = lField.OtherColumns.Split(separator);
                            string columnName = "";
                            // Example: Price:Unit price,Qty adds Price as a grid column captioned
                            // Unit price plus a data source field, and adds Qty only as a data
                            // source field. An entry equal to the display field is not added to
                            // the data source again.
                            for (int i = 0; i < columns.Length; i++)
                            {
                                columnName = columns[i];
                                Field f;
                                if (columns[i].Contains(iSeparator))
                                {
                                    string[] parts = columns[i].Split(iSeparator);
                                    columnName = parts[0].Trim();
                                    f = new Field(SPHttpUtility.HtmlDecode(columnName));
                                    WelteraCtrl.Columns.Add(new GridViewDataColumn { FieldName = f.Name, Caption = SPHttpUtility.HtmlDecode(parts[1].Trim()) });
                                }
                                else
                                {
                                    f = new Field(SPHttpUtility.HtmlDecode(columnName));
                                }

                                if (this.WelteraCtrl.GridView.PreviewFieldName != columnName)
                                    ds.Fields.Add(f);

                                // Naming the key field among the other columns makes the key
                                // column visible as well.
                                if (columnName == this.WelteraCtrl.GridView.KeyFieldName)
                                    IsIdkeyVisible = true;
                            }
                        }
                    }

                    // Closed only after ListID and ListUrl are resolved, since both may read lists
                    // from this web.
                    if (m_webForeign != null)
                    {
                        m_webForeign.Close();
                        m_webForeign.Dispose();
                        m_webForeign = null;
                    }

                    if (ControlMode == SPControlMode.New)
                    {
                        // Applies the item's initial value. A RowFilter of 1 then focuses the
                        // first row, overriding that focus.
                        this.SetFieldControlValue(this.ItemFieldValue);
                        if (lField.RowFilter == "1")
                        {
                            WelteraCtrl.GridView.FocusedRowIndex = 0;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Runs after each bind. In multiple mode it adds one checkbox column, 30 wide and moved to
        /// the first position. The caption check keeps later binds from adding another.
        /// </summary>
        private void GridView_DataBound(object sender, EventArgs e)
        {
            SetControlDefault();
            if (WelteraCtrl != null && ((LookupPlusField)Field).AllowMultipleValues)
            {
                bool selcolMissing = true;
                for (int i = 0; i < WelteraCtrl.Columns.Count; i++)
                {
                    if (selcolCaption == WelteraCtrl.Columns[i].Caption)
                    {
                        selcolMissing = false;
                        break;
                    }
                }
                if (selcolMissing)
                {
                    GridViewCommandColumn colSelect = new GridViewCommandColumn();
                    colSelect.Caption = selcolCaption;
                    colSelect.ShowSelectCheckbox = true;
                    colSelect.Width = 30;
                    WelteraCtrl.Columns.Add(colSelect);
                    WelteraCtrl.Columns[WelteraCtrl.Columns.Count - 1].Index = 0;
                }
            }
        }

        private void GridView_DataBinding(object sender, EventArgs e)
        {
            SetControlDefault();
        }

        /// <summary>
        /// Set in CreateChildControls when ShowPKey or OtherColumns asks for the key column, and
        /// read on every bind.
        /// </summary>
        bool IsIdkeyVisible = false;

        /// <summary>
        /// Hides Created and Modified, and shows the key column only if CreateChildControls marked
        /// it visible.
        /// </summary>
        private void SetControlDefault()
        {
            SetColumnVisible(WelteraCtrl.GridView.KeyFieldName, IsIdkeyVisible);

            SetColumnVisible("Created", false);
            SetColumnVisible("Modified", false);
        }

        private void SetColumnVisible(string name, bool visible)
        {
            if (WelteraCtrl == null) return;
            // Any exception here, such as from a column absent under that name, is swallowed, so
            // missing columns are skipped.
            try
            {
                WelteraCtrl.Columns[name].SetColVisible(visible);
            }
            catch { }
        }

        /// <summary>
        /// Plain bind rebinds as is, while bind:field,key first sets a CAML cascade filter.
        /// Example: bind:Country,7 filters on FieldRef Name='Country' with lookup value 7. A first
        /// part of 36 or 38 characters containing a hyphen is read as a field ID instead. Any other
        /// parameter, such as none, does nothing.
        /// </summary>
        protected void WelteraCtrl_CustomCallback(object sender, ASPxGridViewCustomCallbackEventArgs e)
        {
            if (WelteraCtrl != null)
            {
                if (e.Parameters.StartsWith("bind:"))
                {
                    string[] param = e.Parameters.Substring(5).Split(separator);
                    // Without a comma no new filter is set, and the grid is only rebound.
                    if(param.Length>1)
                    {
                        Guid fieldGuid = Guid.Empty;
                        bool isGuid = false;
                        try
                        {
                            if (param[0].Length == 36 || param[0].Length == 38)
                            {
                                if (param[0].Contains("-"))
                                {
                                    fieldGuid = new Guid(param[0]);
                                    isGuid = true;
                                }
                            }
                        }
                        catch { }
                        // Both parts are HTML-encoded before going into the CAML text, and a field
                        // ID is written in braced form.
                        if (isGuid) ds.CascadeFilter = string.Format("<Eq> <FieldRef ID=\"{0}\" LookupId='True' /> <Value Type='Lookup'>{1}</Value> </Eq>", fieldGuid.ToString("B"), SPHttpUtility.HtmlEncode(param[1]));
                        else ds.CascadeFilter = string.Format("<Eq> <FieldRef Name='{0}' LookupId='True' /> <Value Type='Lookup'>{1}</Value> </Eq>", SPHttpUtility.HtmlEncode(param[0]), SPHttpUtility.HtmlEncode(param[1]));
                    }
                    WelteraCtrl.DataBind();
                }
                else if (e.Parameters == "bind") WelteraCtrl.DataBind();
            }
        }

        /// <summary>
        /// Resolves LookupList to a list ID. UserInfo gives the site's user list and Docs gives
        /// null; Self gives ListId, and a bare GUID gets braces. Any other value without a leading
        /// brace is taken as a list name after its last slash, so Lists/Orders becomes Orders. A
        /// braced value, or a name whose list is null, is returned unchanged.
        /// </summary>
        private string ListID
        {
            get
            {
                LookupPlusField lField = (LookupPlusField)Field;
                if (lField.LookupList == "UserInfo")
                    return Web.SiteUserInfoList.ID.ToString();
                else if (lField.LookupList == "Docs")
                    return null;
                else if (lField.LookupList == "Self") return ListId.ToString();
                else if (!lField.LookupList.Trim().StartsWith("{"))
                {
                    try
                    {
                        Guid listGuid = new Guid(lField.LookupList);
                        return listGuid.ToString("B");
                    }
                    catch
                    {
                        // The name is looked up in m_webForeign when it is set, otherwise in the
                        // current web.
                        SPWeb listWeb;
                        if (m_webForeign != null) listWeb = m_webForeign;
                        else listWeb = Web;
                        string listname = lField.LookupList;
                        if (listname.Contains("/")) listname = listname.Substring(listname.LastIndexOf('/') + 1);
                        SPList list = listWeb.Lists[listname];
                        if (list != null)
                        {
                            return list.ID.ToString("B");
                        }
                    }
                }
                return lField.LookupList;
            }
        }

        /// <summary>
        /// Returns the URL of the lookup field's web, opening that web into m_webForeign when it
        /// differs from the current one; the caller must close it. Unknown or invalid web IDs fall
        /// back to the current web's URL, while access denied returns null.
        /// </summary>
        private string WebUrl
        {
            get
            {
                LookupPlusField lField = (LookupPlusField)Field;
                string webUrl = this.Web.Url;
                SPWeb targetWeb = this.Web;
                // Lets access denial surface as UnauthorizedAccessException instead of redirecting
                // to the access-denied page.
                using (new SPSecurity.SuppressAccessDeniedRedirectInScope())
                {
                    if (lField.LookupWebId != this.Web.ID)
                    {
                        try
                        {
                            //get the target web
                            m_webForeign = this.Web.Site.OpenWeb(lField.LookupWebId);
                            targetWeb = m_webForeign;
                        }
                        catch (System.ArgumentException)
                        {
                            //this can happen if the field contains an empty guid or one that does not match a web
                            targetWeb = this.Web;
                        }
                        catch (System.IO.FileNotFoundException)
                        {
                            targetWeb = this.Web;
                        }
                        catch (System.IO.DirectoryNotFoundException)
                        {
                            targetWeb = this.Web;
                        }
                        catch (UnauthorizedAccessException)
                        {
                            return null;
                        }
                        finally
                        {
                            // Runs on every exit, but after the access-denied return its value is
                            // no longer used.
                            webUrl = targetWeb.Url;
                        }
                    }
                }
                return webUrl;
            }
        }

        protected ASPxGridLookup WelteraCtrl
        {
            get
            {
                // Any member reading the grid before CreateChildControls ran triggers it here.
                if (WelteraDropDown == null)
                    EnsureChildControls();
                return WelteraDropDown;
            }
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            // Only on the first load of a new form. SetFieldControlValue returns at once for null,
            // so the focus set in CreateChildControls stays.
            if ((ControlMode == SPControlMode.New) && !Page.IsPostBack)
                SetFieldControlValue(null);
        }

        [SharePointPermission(System.Security.Permissions.SecurityAction.Demand, ObjectModel = true)]
        protected override void OnInit(EventArgs e)
        {
            // Set before base.OnInit so the rendered value is never cached; in Edit mode the
            // control is also registered.
            this.CanCacheRenderedFieldValue = false;
            base.OnInit(e);
            if (this.ControlMode == SPControlMode.Edit)
            {
                this.RegisterFieldControl();
            }
        }

        protected string _KeyID = null;
        /// <summary>
        /// Computed once and cached in _KeyID: the name of the field given by PrimaryFieldId, or ID
        /// when none is set.
        /// </summary>
        protected string KeyID
        {
            get
            {
                if (_KeyID != null) return _KeyID;
                LookupPlusField f = (LookupPlusField)Field;
                if (string.IsNullOrEmpty(f.PrimaryFieldId)) _KeyID = KeyField;
                else _KeyID = f.getFieldNameByID(f.PrimaryFieldId);
                return _KeyID;
            }
        }

        protected string _ShowField = null;
        /// <summary>
        /// Cached in _ShowField: the name of the field given by LookupField, or Title when none is
        /// set.
        /// </summary>
        protected string ShowField
        {
            get
            {
                if (_ShowField != null) return _ShowField;
                LookupPlusField f = (LookupPlusField)Field;
                string fieldName = f.LookupField;
                if (string.IsNullOrEmpty(fieldName)) _ShowField = defaultField;
                else _ShowField = f.getFieldNameByID(fieldName);
                return _ShowField;
            }
        }

        public override object Value
        {
            get
            {
                EnsureChildControls();
                if (ControlMode == SPControlMode.Display) return ItemFieldValue;
                LookupPlusField f = (LookupPlusField)Field;
                if (f == null) return null;

                object[] values = null;
                // Outside display mode the value is the focused row's key as an int, so a key of
                // 12 gives 12. No focused row gives null. The key column must hold integers for
                // int.Parse.
                if (WelteraCtrl != null && ds != null && WelteraCtrl.GridView.FocusedRowIndex >= 0)
                    values = (object[])WelteraCtrl.GridView.GetRowValues(WelteraCtrl.GridView.FocusedRowIndex, new string[] { KeyID, ShowField });
                if (values != null) return int.Parse(values[0].ToString());
                
                return null;
            }
            set
            {
                EnsureChildControls();
                SetFieldControlValue(value);
            }
        }

        protected override string DefaultTemplateName
        {
            get
            {
                return "LookupPlusFieldControl";
            }
        }

        [SharePointPermission(System.Security.Permissions.SecurityAction.Demand, ObjectModel = true)]
        public override void Focus()
        {
            if (InDesign)
                return;
            EnsureChildControls();
            if (WelteraDropDown != null)
                WelteraDropDown.Focus();
        }

        /// <summary>
        /// Returns -1 for any value Convert.ToInt32 rejects, which SetFieldControlValue treats as
        /// no match.
        /// </summary>
        private int ParseLookupId(object value)
        {
            try
            {
                return Convert.ToInt32(value);
            }
            catch
            {
                return -1;
            }
        }

        /// <summary>
        /// An SPFieldLookupValue gives its LookupId, a string such as 5;#Apple gives the 5 before
        /// ;#, and anything else is converted whole. That ID is then mapped to the grid's visible
        /// row. A negative result at either step leaves the focus unchanged.
        /// </summary>
        protected override void SetFieldControlValue(Object value)
        {
            if (WelteraCtrl != null && ds != null && value != null)
            {
                int id = -1;
                if (value is Microsoft.SharePoint.SPFieldLookupValue)
                {
                    id = ((SPFieldLookupValue)value).LookupId;
                }
                else
                {
                    string strValue = value.ToString();
                    int semicolon = strValue.IndexOf(";#", StringComparison.Ordinal);
                    // A ;# at position 0 leaves no number before it, so the whole string is tried
                    // and yields -1.
                    if (semicolon > 0)
                    {
                        id = ParseLookupId(strValue.Substring(0, semicolon));
                    }
                    else
                    {
                        id = ParseLookupId(value);
                    }
                }
                if (id >= 0)
                {
                    id = WelteraCtrl.GridView.FindVisibleIndexByKeyValue(id);
                }
                if (id >= 0)
                {
                    WelteraCtrl.GridView.FocusedRowIndex = id;
                }
            }
        }


        /// <summary>
        /// A required field fails with the MissingRequiredField message when no row is focused.
        /// This is checked only after the base validation has passed.
        /// </summary>
        public override void Validate()
        {
            if (ControlMode != SPControlMode.Display)
            {
                EnsureChildControls();
                base.Validate();
                object fieldValue = Value;
                if (IsValid && (fieldValue == null) && Field.Required)
                {
                    IsValid = false;
                    ErrorMessage = SPResource.GetString("MissingRequiredField");
                }
            }
        }


    }
}
