using System;
using System.Collections;
using System.Data;
using System.Security.Permissions;
using System.Text;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using System.Web.UI;
using Microsoft.SharePoint.Security;

namespace TalleNo.DataSource
{
    /// <summary>
    /// Data source view over one SharePoint list, configured entirely through its
    /// WelteraDataSource owner; every operation opens the web, runs a list query by item ID or by
    /// the owner's filters, then closes the web and its site unless they are the request's.
    /// </summary>
    public class WelteraDataSourceView : DataSourceView, IStateManager
    {
        #region instance fields
        WelteraDataSource dataSourceOwner;
        #endregion

        #region constructors
        /// <summary>
        /// The owner must be a WelteraDataSource, otherwise construction throws, so
        /// dataSourceOwner is never null after this point.
        /// </summary>
        public WelteraDataSourceView(IDataSource owner, string viewName)
            : base(owner, viewName)
        {
            if (owner is WelteraDataSource)
            {
                dataSourceOwner = (WelteraDataSource)owner;
                // When the owner's parameters change, this view raises DataSourceViewChanged so
                // that bound controls select again.
                dataSourceOwner.ParametersChanged += new EventHandler(dataSourceOwner_ParametersChanged);
            }
            else
                throw new Exception("Owner data source object type must be WelteraDataSource.");
        }
        #endregion

        #region properties
        /// <summary>
        /// Tell if delete is allowed
        /// </summary>
        public override bool CanDelete
        {
            get
            {
                return dataSourceOwner.AllowDelete;
            }
        }
        /// <summary>
        /// Tell if insert is allowed
        /// </summary>
        public override bool CanInsert
        {
            get
            {
                return dataSourceOwner.AllowInsert;
            }
        }
        /// <summary>
        /// Pagination is available
        /// </summary>
        public override bool CanPage
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// The total row count is given, so a paging control knows its pages
        /// </summary>
        public override bool CanRetrieveTotalRowCount
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// Tell if update is allowed
        /// </summary>
        public override bool CanUpdate
        {
            get
            {
                return dataSourceOwner.AllowUpdate;
            }
        }
        /// <summary>
        /// Tell if sort is allowed
        /// </summary>
        public override bool CanSort
        {
            get
            {
                return true;
            }
        }
        #endregion

        #region events
        private void dataSourceOwner_ParametersChanged(object sender, EventArgs e)
        {
            OnDataSourceViewChanged(EventArgs.Empty);
        }
        #endregion

        #region private methods
        /// <summary>
        /// Get the SPWeb, if empty use URL
        /// </summary>
        /// <returns></returns>
        SPWeb GetSPWeb()
        {
            SPWeb web = null;
            // In UseCurrentContext mode the current request's web is used, so outside a SharePoint
            // request this throws instead of falling back to WebSiteUrl.
            if (this.dataSourceOwner.InitialisationMode == InitialisationMode.UseCurrentContext)
            {
                //Use the sharepoint object model to get the site collection context url if needed 
                if (SPContext.Current != null && SPContext.Current.Web != null)
                {
                    web = SPContext.Current.Web;
                }
                else
                    throw new Exception("Can not load automatically SharePoint context. Change InitialisationMode property of the DataSource control to use explicit URL naming.");
            }
            else
                web = new SPSite(this.dataSourceOwner.WebSiteUrl).OpenWeb();

            return web;
        }

        /// <summary>
        /// Get the SPList
        /// </summary>
        /// <param name="web"></param>
        /// <returns></returns>
        SPList GetSPList(SPWeb web)
        {
            // ListId must be a GUID string; the Guid constructor throws on any other format before
            // the null check is reached.
            SPList list = web.Lists[new Guid(this.dataSourceOwner.ListId)];
            if (list == null)
                throw new Exception("Can not load the list ID: " + this.dataSourceOwner.ListId + ". Change the ListName property of the data source.");

            return list;
        }
        #endregion

        #region overrides
        /// <summary>
        /// Runtime data binding
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        protected override IEnumerable ExecuteSelect(DataSourceSelectArguments arguments)
        {
            // Selects list items with the view's query, or with a query built from the owner's
            // sort and filter settings, and returns them as a DataView.
            SPWeb web = null;
            bool knownView = false;
            try
            {
                web = GetSPWeb();
                SPList list = GetSPList(web);

                SPView view = null;
                // If a view name is specified and the view is already loaded, take the corresponding view
                if (this.dataSourceOwner.ViewName != string.Empty && this.dataSourceOwner.ViewName != null)
                {
                    try
                    {
                        // A 36-character name containing a dash is taken as a view GUID in its
                        // text form; any other name is looked up by title.
                        if (this.dataSourceOwner.ViewName.Length == 36 && this.dataSourceOwner.ViewName.Contains("-"))
                            view = list.Views[new Guid(this.dataSourceOwner.ViewName)];
                        else
                            view = list.Views[this.dataSourceOwner.ViewName];

                        // knownView is set only when the lookup did not throw, and it later stops
                        // the owner's OrderBy and Where from replacing the view's own query.
                        knownView = true;
                    }
                    catch
                    {
                    }
                }
                // An unknown or unset view falls back to the list's first view, which supplies the
                // field set and default query.
                if (view == null && list.Views.Count > 0)
                    view = list.Views[0];

                // A unknown view is needed to know fields and query - Create one
                SPQuery query = null;
                if (view != null)
                    query = new SPQuery(view);
                else query = new SPQuery();

                if (arguments.TotalRowCount != -1)
                    query.RowLimit = (uint)arguments.MaximumRows;
                // This assignment always runs, so the row limit is always 1000 whatever
                // MaximumRows was.
                query.RowLimit = 1000;
                // OrderBy Definition
                StringBuilder queryContent = new StringBuilder();
                queryContent.AppendLine("         <OrderBy>");
                // sort mirrors the OrderBy as a DataView sort expression, e.g. "Title DESC,Created";
                // each field carries its own direction.
                StringBuilder sort = new StringBuilder();
                if (dataSourceOwner.SortField1 != string.Empty && dataSourceOwner.SortField1 != null)
                {
                    bool ascendingOrder = dataSourceOwner.SortWayField1 == SortWay.Increase;
                    sort.Append(dataSourceOwner.SortField1);
                    queryContent.AppendLine("         <FieldRef Name=\"" + dataSourceOwner.SortField1 + "\"  Ascending=\"" + ascendingOrder.ToString() + "\"/>");

                    if (dataSourceOwner.SortField2 != string.Empty && dataSourceOwner.SortField2 != null)
                    {
                        if (!ascendingOrder)
                            sort.Append(" DESC");
                        sort.Append("," + dataSourceOwner.SortField2);
                        ascendingOrder = dataSourceOwner.SortWayField2 == SortWay.Increase;
                        queryContent.AppendLine("         <FieldRef Name=\"" + dataSourceOwner.SortField2 + "\"  Ascending=\"" + ascendingOrder.ToString() + "\"/>");
                    }
                    if (!ascendingOrder)
                        sort.Append(" DESC");
                }
                else //sort by ID for datasource
                    queryContent.AppendLine("              <FieldRef Name=\"ID\" />");
                queryContent.AppendLine("         </OrderBy>");
                StringBuilder whereClause = new StringBuilder();

                // Where parameters take priority; QueryString and CascadeFilter apply only when
                // there are none, and CascadeFilter is joined with QueryString by And when both
                // are set.
                if (this.dataSourceOwner.WhereParameters.Count > 0)
                {
                    queryContent.AppendLine("         <Where>");
                    // The where parameters produce two forms: CAML for the server query and a
                    // DataView RowFilter expression for the client-side filter.
                    dataSourceOwner.WhereParameters.ToCAMLCode(queryContent);
                    dataSourceOwner.WhereParameters.ToDataSourceFilter(whereClause);
                    queryContent.AppendLine("         </Where>");
                }
                else if (!string.IsNullOrEmpty(this.dataSourceOwner.QueryString))
                {
                    queryContent.AppendLine("         <Where>");
                    if (!string.IsNullOrEmpty(this.dataSourceOwner.CascadeFilter))
                    {
                        queryContent.AppendLine("         <And>");
                        queryContent.AppendLine(this.dataSourceOwner.CascadeFilter);
                        queryContent.AppendLine(this.dataSourceOwner.QueryString);
                        queryContent.AppendLine("         </And>");
                    }
                    else
                    {
                        queryContent.AppendLine(this.dataSourceOwner.QueryString);
                    }
                    queryContent.AppendLine("         </Where>");

                }
                else if (!string.IsNullOrEmpty(this.dataSourceOwner.CascadeFilter))
                {
                    queryContent.AppendLine("         <Where>");
                    queryContent.AppendLine(this.dataSourceOwner.CascadeFilter);
                    queryContent.AppendLine("         </Where>");
                }

                if (!knownView)
                    query.Query = queryContent.ToString();

                if (this.dataSourceOwner.Fields.Count > 0)
                {
                    string viewFields = "";
                    // A field with an Id is referenced by ID, otherwise by internal name.
                    foreach (Field fld in this.dataSourceOwner.Fields)
                    {
                        if (!string.IsNullOrEmpty(fld.Id))
                            viewFields += "<FieldRef ID=\"" + fld.Id + "\" />";
                        else
                            viewFields += "<FieldRef Name=\"" + fld.Name + "\" />";
                    }
                    query.ViewFields = viewFields;
                }

                SPListItemCollection sharepointItems = list.GetItems(query);

                // The full table is kept on the owner before rows are skipped, so the owner sees
                // every fetched row.
                DataTable table = sharepointItems.GetDataTable();
                if (table != null)
                {
                    this.dataSourceOwner.Table = table;
                    DataView dataView = new DataView(table);
                    // A grid's sort expression overrides the configured sort fields.
                    if (arguments.SortExpression != string.Empty) //from sortable gridview
                        dataView.Sort = arguments.SortExpression;
                    else
                        dataView.Sort = sort.ToString(); //from view sort criteria
                    dataView.RowFilter = whereClause.ToString(); //always only available items
                    arguments.TotalRowCount = dataView.Count;
                    // Paging is emulated by removing the first StartRowIndex rows of the sorted,
                    // filtered rows, then those past MaximumRows; the loop stops removing once the
                    // table is empty, so an index beyond the row count gives an empty view.
                    table = dataView.ToTable();
                    for (int i = 0; i < arguments.StartRowIndex; i++)
                        if (table.Rows.Count > 0)
                            table.Rows.RemoveAt(0);
                    while (arguments.MaximumRows > 0 && table.Rows.Count > arguments.MaximumRows)
                        table.Rows.RemoveAt(arguments.MaximumRows);
                    return new DataView(table);
                }
                else
                    return new DataView();//ExecuteSelect() must return a DataView object
            }
            finally
            {
                // The web and its site are closed in every case, including after an error, unless
                // they are SPContext's.
                if (web != null && this.dataSourceOwner.InitialisationMode != InitialisationMode.UseCurrentContext)
                {
                    web.Close();
                    web.Site.Dispose();
                }
            }
        }
        /// <summary>
        /// Delete list items matching keys
        /// </summary>
        /// <param name="keys"></param>
        /// <param name="oldValues"></param>
        /// <returns></returns>
        protected override int ExecuteDelete(IDictionary keys, IDictionary oldValues)
        {
            // Deletes the item whose ID equals the first key value; it returns 0 when deletion is
            // not allowed and the number of matched items otherwise.
            if (!dataSourceOwner.AllowDelete)
                return 0;

            if (keys.Count == 0)
                throw new Exception("Please define the DataKeyNames property on your control. Can not retrieve the sharepoint list ID column.");

            SPWeb web = null;
            try
            {
                web = GetSPWeb();
                SPList list = GetSPList(web);

                SPQuery query = new SPQuery();
                StringBuilder queryContent = new StringBuilder();
                queryContent.Append("    <Where> ");
                queryContent.Append("      <Eq> ");
                queryContent.Append("        <FieldRef Name=\"ID\" /> ");
                // The key is XML-escaped so that it cannot change the structure of the CAML query.
                queryContent.Append("        <Value Type=\"Counter\">" + System.Security.SecurityElement.Escape(Convert.ToString(new ArrayList(keys.Values)[0])) + "</Value> ");
                queryContent.Append("        </Eq> ");
                queryContent.Append("    </Where> ");
                query.Query = queryContent.ToString();

                // Unsafe updates are enabled for the write only, and the finally block resets them
                // even if Delete throws.
                web.AllowUnsafeUpdates = true;
                SPListItemCollection sharepointItems = list.GetItems(query);
                // Deleted from the last, as each deletion leaves the collection.
                int count = sharepointItems.Count;
                for (int i = count - 1; i >= 0; i--) //only one item normally
                    sharepointItems[i].Delete();
                web.AllowUnsafeUpdates = false;

                return count;
            }
            finally
            {
                if (web != null)
                {
                    web.AllowUnsafeUpdates = false;
                    if (this.dataSourceOwner.InitialisationMode != InitialisationMode.UseCurrentContext)
                    {
                        web.Close();
                        web.Site.Dispose();
                    }
                }
            }
        }

        /// <summary>
        /// Add a list item with the values
        /// </summary>
        /// <param name="values"></param>
        /// <returns></returns>
        protected override int ExecuteInsert(IDictionary values)
        {
            // Adds an item with every entry of values (dictionary keys must be field names) and
            // returns 1 when insert is allowed.
            if (!dataSourceOwner.AllowInsert)
                return 0;

            SPWeb web = null;
            try
            {
                web = GetSPWeb();
                SPList list = GetSPList(web);

                SPQuery query = new SPQuery();
                StringBuilder queryContent = new StringBuilder();

                query.Query = queryContent.ToString();
                web.AllowUnsafeUpdates = true;
                SPListItem item = list.Items.Add();
                foreach (DictionaryEntry pair in values)
                    item[(string)pair.Key] = pair.Value;
                item.Update();
                web.AllowUnsafeUpdates = false;

                return 1;
            }
            finally
            {
                if (web != null)
                {
                    web.AllowUnsafeUpdates = false;
                    if (this.dataSourceOwner.InitialisationMode != InitialisationMode.UseCurrentContext)
                    {
                        web.Close();
                        web.Site.Dispose();
                    }
                }
            }
        }
        /// <summary>
        /// Update list item matching keys
        /// </summary>
        /// <param name="keys"></param>
        /// <param name="values"></param>
        /// <param name="oldValues"></param>
        /// <returns></returns>
        protected override int ExecuteUpdate(
            IDictionary keys,
            IDictionary values,
            IDictionary oldValues)
        {
            // Writes every entry of values onto the item whose ID equals the first key; dictionary
            // keys must be field names, and it returns the number of matched items.
            if (!dataSourceOwner.AllowUpdate)
                return 0;

            if (keys.Count == 0)
                throw new Exception("Please define the DataKeyNames property on your control. Can not retrieve the sharepoint list ID column.");

            SPWeb web = null;
            try
            {
                web = GetSPWeb();
                SPList list = GetSPList(web);

                SPQuery query = new SPQuery();

                StringBuilder queryContent = new StringBuilder();
                queryContent.Append("    <Where> ");
                queryContent.Append("      <Eq> ");
                queryContent.Append("        <FieldRef Name=\"ID\" /> ");
                queryContent.Append("        <Value Type=\"Counter\">" + System.Security.SecurityElement.Escape(Convert.ToString(new ArrayList(keys.Values)[0])) + "</Value> ");
                queryContent.Append("      </Eq> ");
                queryContent.Append("    </Where> ");

                query.Query = queryContent.ToString();
                web.AllowUnsafeUpdates = true;
                SPListItemCollection sharepointItems = list.GetItems(query);
                //Only 1 item in collection
                foreach (SPListItem item in sharepointItems)
                {
                    //Update item with only values
                    foreach (DictionaryEntry pair in values)
                        item[(string)pair.Key] = pair.Value;
                    item.Update();
                }
                web.AllowUnsafeUpdates = false;
                return sharepointItems.Count;
            }
            finally
            {
                if (web != null)
                {
                    web.AllowUnsafeUpdates = false;
                    if (this.dataSourceOwner.InitialisationMode != InitialisationMode.UseCurrentContext)
                    {
                        web.Close();
                        web.Site.Dispose();
                    }
                }
            }
        }


        #endregion

        #region IStateManager implementations
        /// <summary>
        /// The view has no state to save; only the tracking flag is kept, to satisfy IStateManager.
        /// </summary>
        bool _tracking;

        bool IStateManager.IsTrackingViewState
        {
            get { return _tracking; }
        }

        void IStateManager.LoadViewState(object savedState)
        {
            LoadViewState(savedState);
        }

        object IStateManager.SaveViewState()
        {
            return SaveViewState();
        }

        void IStateManager.TrackViewState()
        {
            TrackViewState();
        }

        protected virtual void LoadViewState(object savedState) { }
        protected virtual object SaveViewState() { return null; }
        protected virtual void TrackViewState() { _tracking = true; }

        #endregion

    }
}
