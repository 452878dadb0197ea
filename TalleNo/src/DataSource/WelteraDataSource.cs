/*
 * Provides an ASP.NET data source control for SharePoint list data. Its settings (list, site,
 * view, query, cascade filter, sort fields, insert/update/delete flags and where-parameters) are
 * plain properties, and each setter raises ParametersChanged. Select work goes to a single
 * WelteraDataSourceView, created in the constructor and returned for any view name. During Init
 * the control subscribes to the page's LoadComplete; at that point the where-parameters are
 * written out as a filter string and compared with the copy kept in view state, and
 * ParametersChanged fires when they differ. View state is saved as a Pair of the control's own
 * state and the view's state.
 */
namespace TalleNo.DataSource
{
    using System;
    using System.Collections;
    using System.Data;
    using System.Web;
    using System.Web.Security;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.ComponentModel;
    using System.Web.UI.Design;
    using System.Drawing;
    using System.ComponentModel.Design;
    using System.Drawing.Design;


    /// <summary>
    /// ParseChildren(true, "WhereParameters") makes the parser treat the control's inner markup as
    /// items of the WhereParameters collection rather than as child controls.
    /// </summary>
    [DefaultEvent("")]
    [ParseChildren(true, "WhereParameters")]
    [DefaultProperty("ListId")]
    [PersistChildren(false)]
    [ToolboxBitmap(typeof(WelteraDataSource))]
    [AspNetHostingPermission(System.Security.Permissions.SecurityAction.InheritanceDemand, Level = AspNetHostingPermissionLevel.Minimal)]
    [AspNetHostingPermission(System.Security.Permissions.SecurityAction.Demand, Level = AspNetHostingPermissionLevel.Minimal)]

    public class WelteraDataSource : DataSourceControl
    {

        /// <summary>
        /// Holds the one view that every GetView call returns; SaveViewState and TrackViewState
        /// read this field directly rather than the View getter.
        /// </summary>
        WelteraDataSourceView _view = null;

        /// <summary>
        /// The only view name reported by GetViewNames.
        /// </summary>
        protected static readonly string[] _views = new string[] { "DefaultView" };

        public event EventHandler ParametersChanged;

        private string listId = string.Empty;
        private string webSiteUrl = string.Empty;
        private string viewName = string.Empty;
        private string queryString = string.Empty;
        private string cascadeFilter = string.Empty;
        private FieldsCollection fields = new FieldsCollection();

        private string sortField1 = string.Empty;
        private string sortField2 = string.Empty;

        private WhereParameterCollection whereParameters = new WhereParameterCollection();
        /// <summary>
        /// Read by ExecuteSelect and written only through the internal Table setter.
        /// </summary>
        private System.Data.DataTable table;
        private bool allowInsert = true;
        private bool allowUpdate = true;
        private bool allowDelete = true;
        /// <summary>
        /// These enum fields are never initialised, so they start at the member whose value is 0.
        /// </summary>
        private InitialisationMode initialisationMode;
        private SortWay sortWayField1;
        private SortWay sortWayField2;

        // Constructor - create the view named Default
        public WelteraDataSource()
        {
            // The View getter returns this instance from then on.
            _view = new WelteraDataSourceView(this, "Default");

            // Links the collection, and each parameter it holds at this moment, back to this
            // control; the loop covers only items present when the constructor runs.
            this.whereParameters.DataSource = this;
            foreach (WhereParameter p in this.WhereParameters)
                p.DataSource = this;
        }

        [Category("Sharepoint data"), DefaultValue("")]
        public string ListId
        {
            get { return listId; }
            set { listId = value; OnParametersChanged(); }
        }
        [Category("Sharepoint data"), DefaultValue("")]
        public InitialisationMode InitialisationMode
        {
            get { return initialisationMode; }
            set { initialisationMode = value; OnParametersChanged(); }
        }
        [Category("Sharepoint data"), DefaultValue("")]
        public string WebSiteUrl
        {
            get { return webSiteUrl; }
            set { webSiteUrl = value; OnParametersChanged(); }
        }

        [Category("Sharepoint data"), DefaultValue("")]
        public string ViewName
        {
            get { return viewName; }
            set { viewName = value; OnParametersChanged(); }
        }

        [Category("Sharepoint data"), DefaultValue("")]
        public string QueryString
        {
            get { return queryString; }
            set { queryString = value; OnParametersChanged(); }
        }
        [Category("Sharepoint data"), DefaultValue("")]
        public string CascadeFilter
        {
            get { return cascadeFilter; }
            set { cascadeFilter = value; OnParametersChanged(); }
        }
        /// <summary>
        /// Zero, one, or more fields that are identified in a query.
        /// </summary>
        [Description("The fields used in the query"),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        Editor(typeof(FieldsCollectionEditor), typeof(System.Drawing.Design.UITypeEditor)),
        Category("Sharepoint query"),
        PersistenceMode(PersistenceMode.InnerProperty), 
        NotifyParentProperty(true)]
        public FieldsCollection Fields
        {
            get { return fields; }
        }


        [Browsable(false)]
        protected WelteraDataSourceView View
        {
            get
            {
                // A view is made only when none is cached; it tracks view state when this
                // control already does.
                if (_view == null)
                {
                    _view = new WelteraDataSourceView(this, _views[0]);

                    // A view created after tracking has begun would otherwise miss changes made
                    // before the next save.
                    if (this.IsTrackingViewState)
                        ((IStateManager)_view).TrackViewState();
                }
                return _view;
               
            }
        }
        [Category("Sharepoint list sort"), DefaultValue("")]
        public string SortField1
        {
            get { return sortField1; }
            set { sortField1 = value; OnParametersChanged(); }
        }
        [Category("Sharepoint list sort"), DefaultValue("")]
        public SortWay SortWayField1
        {
            get { return sortWayField1; }
            set { sortWayField1 = value; OnParametersChanged(); }
        }

        [Category("Sharepoint list sort"), DefaultValue("")]
        public string SortField2
        {
            get { return sortField2; }
            set { sortField2 = value; OnParametersChanged(); }
        }

        [Category("Sharepoint list sort"), DefaultValue("")]
        public SortWay SortWayField2
        {
            get { return sortWayField2; }
            set { sortWayField2 = value; OnParametersChanged(); }
        }
        /// <summary>
        /// Custom arguments for SharePoint data source.
        /// </summary>
        [Category("Sharepoint query"),
        Editor(typeof(WhereParameterCollectionEditor), typeof(System.Drawing.Design.UITypeEditor)),
        DesignerSerializationVisibility(DesignerSerializationVisibility.Content),
        PersistenceMode(PersistenceMode.InnerProperty),
        DefaultValue(""),
        NotifyParentProperty(true)]
        public WhereParameterCollection WhereParameters
        {
            get { return whereParameters; }
        }

        [Category("Sharepoint query"), DefaultValue("")]
        public bool AllowInsert
        {
            get { return allowInsert; }
            set { allowInsert = value; OnParametersChanged(); }
        }

        [Category("Sharepoint query"), DefaultValue("")]
        public bool AllowUpdate
        {
            get { return allowUpdate; }
            set { allowUpdate = value; OnParametersChanged(); }
        }

        [Category("Sharepoint query"), DefaultValue("")]
        public bool AllowDelete
        {
            get { return allowDelete; }
            set { allowDelete = value; OnParametersChanged(); }
        }

        internal System.Data.DataTable  Table
        {
            get { return table; }
            set { table = value;}
        }

      

        /// <summary>
        /// The select callback discards the data it receives, and this method never assigns Table.
        /// The result is whatever was last stored through the Table setter, or null if nothing was.
        /// </summary>
        public System.Data.DataTable ExecuteSelect()
        {
            DataSourceSelectArguments arguments = new DataSourceSelectArguments();
            DataSourceViewSelectCallback callBackSelect = new DataSourceViewSelectCallback(DataSourceViewSelectCallback);
            View.Select(arguments, callBackSelect);
            return Table;
        }

        protected void DataSourceViewSelectCallback(IEnumerable data)
        {
           
        }


        /// <summary>
        /// Raises the ParametersChanged event.
        /// </summary>
        public void OnParametersChanged()
        {
            // Setters call this even when the new value equals the old one, so listeners see an
            // event on every assignment.
            if (ParametersChanged != null)
                ParametersChanged(this, EventArgs.Empty);
        }

        /// <summary>
        /// The viewName argument is ignored; any name yields the same view.
        /// </summary>
        protected override DataSourceView GetView(string viewName)
        {
            return View;
        }

        protected override ICollection GetViewNames()
        {
            return _views;
        }

        protected override void LoadViewState(object savedState)
        {
            // Casting a null savedState to Pair gives null without throwing, so the cast can come
            // before the null check.
            Pair statePair = (Pair)savedState;

            // Check for empty state
            if (savedState == null)
            {
                base.LoadViewState(null);
                return;
            }

            base.LoadViewState(statePair.First);

            // Second is null when the view had no state at save time, or when no view existed
            // then; in either case the view is left as it is.
            if (statePair.Second != null)
                ((IStateManager)View).LoadViewState(statePair.Second);
        }

        protected override object SaveViewState()
        {
            Pair statePair = new Pair();

            statePair.First = base.SaveViewState();

            // The view state is saved only once a view exists.
            if (this._view != null)
                statePair.Second = ((IStateManager)View).SaveViewState();

            // When both halves are empty, returning null lets the page store nothing at all for
            // this control.
            if (statePair.First == null && statePair.Second == null)
                return null;
            return statePair;
        }

        protected override void TrackViewState()
        {
            base.TrackViewState();
            // Only an existing view is told to track. A view created later starts tracking through
            // the check in the View getter.
            if (this._view != null)
                ((IStateManager)View).TrackViewState();
        }

        /// <summary>
        /// Raises the Init event (see <see cref="DataSourceControl"/> for a complete description of this event).
        /// </summary>
        /// <param name="e">An <see cref="System.EventArgs"/> that contains the event data.</param>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);

            // Defer the update of the parameter values until the page has completed loading
            if (this.Page != null) // it could happen that Page have not catch at design-time
                this.Page.LoadComplete += new EventHandler(this.UpdateParameterValues);
        }

        protected virtual void UpdateParameterValues(object sender, EventArgs e)
        {
            // The parameters' values as a filter; a change since the last request selects again.
            System.Text.StringBuilder values = new System.Text.StringBuilder();
            this.WhereParameters.ToDataSourceFilter(values);
            // On the first request ViewState holds no entry, and null never equals a string, even
            // an empty one. So ParametersChanged fires once, for example when the filter text is
            // "". On later requests it fires only when the text changes.
            if ((string)ViewState["WhereValues"] != values.ToString())
            {
                ViewState["WhereValues"] = values.ToString();
                OnParametersChanged();
            }
        }
    }
}
