using System;
using System.Linq;
using System.Globalization;

using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using Microsoft.SharePoint.Utilities;

using System.Runtime.InteropServices;
using System.Reflection;
using DevExpress.Web.ASPxEditors;
using System.Web.UI;
using Microsoft.SharePoint.Security;
namespace TalleNo 
{
     // ***** LookupPlusField  ****
    
    //Every class that implements IField inherits from SPField.
    //A derived class should also be paired with a control that it uses at run time, and
    //therefore a corresponding control class that derives from the PV FormField class.

    [CLSCompliant(false)]
    [Guid("CADE9B7D-1777-4503-854E-B3EE09A6554B")] 
    // Field GUID that is used by others to identify your field
    // *** you can change the GUID ***
    [SharePointPermission(System.Security.Permissions.SecurityAction.Demand, ObjectModel = true)]
    public class LookupPlusField : Microsoft.SharePoint.SPFieldLookup
    {
        //
        #region Globals

        private const string JSLinkUrl = "~site/_controltemplates/15/TalleNo/LookupPlusJSLink.js";

        // Note: These strings must match the strings declared in the Fldtypes_XXX.xml file
        private string[] propertyNames = new string[]{ "CustomDefaultValue", //0
            "ShowPKey",//1
            "QueryFilterAsString",//2
            "ListViewFilter",//3
            "IsFilterRecursive",//4
            "MasterCascadeList",//5
            "cascadeList",//6
            "OtherColumns",//7
            "AddNewItem",//8
            "RowFilter"//9
        };
        /// <summary>
        /// Created once in init; OnUpdated and the property accessors depend on it being set by
        /// both constructors.
        /// </summary>
        WelteraProperty welteraProperty = null;
        // must hold the field collection
        internal SPFieldCollection fields;
        private void init()
        {
            if (welteraProperty == null) // if first time 
                welteraProperty = new WelteraProperty(this, typeof(LookupPlusField));

        }

        public override void OnUpdated()
        {
            // Apply the property settings to the field, because they may have changed after EnsureCustomProperties was called; 
            base.OnUpdated(); // core function must be called so field is apply to list schema 

            welteraProperty.OnUpdated(propertyNames);

        }
        /// <summary>
        /// get the custom value of xml element
        /// </summary>
        /// <remarks>
        /// this expose the value of attribute in compatibility mode 
        /// </remarks>
        /// <param name="name">the key of attribut</param>
        /// <returns>object</returns>
        public object GetCustomProperty(string name)
        {
            // In compatibility mode the value is read from the raw field attribute and passed
            // through Translate.
            if (this.welteraProperty.IsInCompatibilityMode)
            {
                return this.welteraProperty.Translate(GetFieldAttribute(name));
            }
            else
                return base.GetCustomProperty(name);
        }

        /// <summary>
        /// Set the custom property on xml markup
        /// </summary>
        /// <param name="name">the attribut key name </param>
        /// <param name="value">the value of the attribut</param>
        /// <remarks>
        /// suppor the compatibility mode
        /// </remarks>
        public void SetCustomProperty(string name, object value)
        {
            // The attribute copy receives values as text, bool values such as ShowPKey as
            // "True" or "False"; they are also stored through the base call.
            if (this.welteraProperty.IsInCompatibilityMode)
            {
                SetFieldAttribute(name, value != null ? value.ToString() : null);
            }
            base.SetCustomProperty(name, value);
        }
        internal void SetFieldAttribute(string attribute, string value)
        {
            Type type = typeof(LookupPlusField);
            // Reaches the non-public base setter by reflection; Invoke throws if the method is not
            // found.
            MethodInfo method = type.GetMethod("SetFieldAttributeValue", BindingFlags.NonPublic | BindingFlags.Instance);
            method.Invoke(this, new object[] { attribute, value });
        }
        internal string GetFieldAttribute(string attribute)
        {
            Type type = typeof(LookupPlusField);
            MethodInfo method = type.GetMethod("GetFieldAttributeValue", BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(string) }, null);
            object oattribute = method.Invoke(this, new object[] { attribute });
            if (oattribute == null)
                return "";
            return oattribute.ToString();
        }

        #endregion
        #region "Constructors"
        /// <summary>
        /// constructor with fields values
        /// </summary>

        /// <param name="fields">the collection of fields</param>

        /// <param name="fieldName">the name of field</param>

        public LookupPlusField(SPFieldCollection fields, string fieldName)
            : base(fields, fieldName)
        {
            this.fields = fields;

            init();
        }

        /// <summary>
        /// constructor with properties values
        /// </summary>

        /// <param name="fields">the collection of fields</param>

        /// <param name="typeName">the type of field  GUID </param>

        /// <param name="displayName">the name of field</param>

        public LookupPlusField(SPFieldCollection fields, string typeName, string displayName)
            : base(fields, typeName, displayName)
        {
            this.fields = fields;

            init();
        }


    #endregion

    #region Method overridden from SPField

        /// <summary>
        /// Gets the custom rendering control for the field type.
        /// </summary>
        /// <value>
        /// A <see cref="BaseFieldControl"/> representing the rendering control for the field type.
        /// </value>
        public override BaseFieldControl FieldRenderingControl
        {
            
            get
            {
                BaseFieldControl renderer = null;
                // Count-related lookups keep the base rendering control.
                if(this.CountRelated)
                    return base.FieldRenderingControl;
                

                if (this.AllowMultipleValues)
                    renderer = new MultiLookupFieldControl();
                else
                    renderer = new LookupPlusFieldControl();

                renderer.FieldName = this.InternalName;
                return renderer;
            }
        }
        /// <summary>
        /// Gets or sets a value that indicates whether more than one value for the field is allowed.
        /// </summary>
        public override bool AllowMultipleValues
        {
            get
            {
                bool bMult = base.AllowMultipleValues;
                // An explicit Mult attribute overrides the base value; text that does not parse as
                // a bool gives false, not the base value.
                object multAttribute = GetFieldAttribute("Mult");

                if (multAttribute != null && !string.IsNullOrEmpty(multAttribute.ToString()))
                {
                    try { bMult = bool.Parse(multAttribute.ToString()); }
                    catch { bMult = false; }
                }
                return bMult;
            }
            set
            {
                base.AllowMultipleValues = value;
            }
        }
        /// <summary>
        /// Gets a type that is contained in the field value.
        /// </summary>
        /// <value>
        /// The <see cref="T:System.Type"/> that is contained in the <see cref="M:Microsoft.SharePoint.SPField.GetFieldValue(System.String)"/> method.
        /// </value>

        public override Type FieldValueType
        {
            get
            {
                if (!AllowMultipleValues)
                    return typeof(SPFieldLookupValue);
                return typeof(SPFieldLookupValueCollection);

            }
        }

        public override string GetFieldValueAsText(object value)
        {
            return base.GetFieldValueAsText(value);
        }

        /// <summary>
        /// Gets or sets the client rendering script of the field
        /// </summary>
        /// <remarks>
        /// no script for the own controls in edit and new mode
        /// </remarks>
        public override string JSLink
        {
            get
            {
                string link = base.JSLink;
                // Only exactly this type gets the control checks and the default script; derived
                // types keep base.JSLink alone.
                bool isLookupPlus = this.GetType() == typeof(LookupPlusField);
                if (isLookupPlus)
                {
                    BaseFieldControl control = this.FieldRenderingControl;
                    Type controlType = control.GetType();
                    // The custom controls render their own edit and new forms, so no client script
                    // is returned for those modes.
                    if ((controlType == typeof(MultiLookupFieldControl) || controlType == typeof(LookupPlusFieldControl))
                        && HasProperty(control, "ControlMode")
                        && (control.ControlMode == SPControlMode.Edit || control.ControlMode == SPControlMode.New))
                        return string.Empty;
                }
                if (!string.IsNullOrEmpty(link))
                    return link;
                // With no script set, the bundled script is used unless the rendering control is a
                // computed field.
                if (isLookupPlus && this.FieldRenderingControl.GetType() != typeof(ComputedField))
                    return JSLinkUrl;
                return string.Empty;
            }
            set
            {
                base.JSLink = value;
            }
        }
        #endregion

        #region Method specific to LookupPlusField
        private string _customDefaultValue;
        /// <summary>
        /// Get/set the custom Default of field
        /// </summary>
        public string CustomDefaultValue
        {
            get
            {
                // Use the value in the class level field, if it was set previously
                if (_customDefaultValue != null)
                    return _customDefaultValue;

                // Otherwise, look for the value of the custom property and cast it as the proper type
                object oValue = GetCustomProperty(propertyNames[0]);
                // A missing property gives an empty string but is not cached, so the next read
                // looks again.
                if (oValue == null)
                    return string.Empty;

                // Attempt to cast the value of the custom property as the proper return type
                _customDefaultValue = oValue.ToString();
                return _customDefaultValue;
            }
            set
            {
                // Save the value to a class level field.
                SetCustomProperty(propertyNames[0], !string.IsNullOrEmpty(value) ? value : string.Empty);
                _customDefaultValue = value;
            }
        }


        private bool _ShowPKey;
        /// <summary>
        /// return the value of show primary key
        /// </summary>
        /// <remarks>
        /// the custom property of show primary key is the internal storage of type TRUE/FALSE
        /// the property is new set with bool 
        /// </remarks>
        public bool ShowPKey
        {
            get
            {
                // Read on every call; when the property is empty the last known value is returned,
                // and text that is not a bool gives false.
                object oText = this.GetCustomProperty(propertyNames[1]);
                if (oText != null && !string.IsNullOrEmpty(oText.ToString()))
                {
                    try { _ShowPKey = bool.Parse(oText.ToString()); }
                    catch { _ShowPKey = false; }
                }
                return _ShowPKey;
            }
            set
            {
                // Save the value to a class level field.
                _ShowPKey = value;
                SetCustomProperty(propertyNames[1], value);
            }
        }

        private string _QueryFilterAsString;
        public string QueryFilterAsString
        {
            get
            {
                if (!string.IsNullOrEmpty(_QueryFilterAsString))
                    return _QueryFilterAsString;
                object oText = this.GetCustomProperty(propertyNames[2]);
                // A missing property, for which GetCustomProperty returns null, reads as empty; the
                // same holds for the string getters below.
                _QueryFilterAsString = Convert.ToString(oText);
                return _QueryFilterAsString;
            }
            set
            {
                _QueryFilterAsString = value;
                SetCustomProperty(propertyNames[2], !string.IsNullOrEmpty(value) ? value : "");
            }
        }

        private string _ListViewFilter;
        public string ListViewFilter
        {
            get
            {
                if (!string.IsNullOrEmpty(_ListViewFilter))
                    return _ListViewFilter;
                object oText = this.GetCustomProperty(propertyNames[3]);
                _ListViewFilter = Convert.ToString(oText);
                return _ListViewFilter;
            }
            set
            {
                _ListViewFilter = value;
                SetCustomProperty(propertyNames[3], !string.IsNullOrEmpty(value) ? value : "");
            }
        }

        public bool IsFilterRecursive
        {
            get
            {
                object oText = this.GetCustomProperty(propertyNames[4]);
                // Only the exact text "TRUE" counts; "true" or "True" read as false.
                return oText != null && oText.ToString() == "TRUE";
            }
            set
            {
                SetCustomProperty(propertyNames[4], value ? "TRUE" : "FALSE");
            }
        }

        /// <summary>
        /// the query that filters the lookup items, from the query text or from a view of the lookup list
        /// </summary>
        public SPQuery QueryFilter
        {
            get
            {
                SPQuery query = null;
                // A query text takes precedence over a view; a view is only used when no query
                // text is set.
                if (!string.IsNullOrEmpty(QueryFilterAsString))
                {
                    query = new SPQuery();
                    // The query text is stored HTML-encoded and decoded here before use.
                    query.Query = SPHttpUtility.HtmlDecode(QueryFilterAsString);
                    if (IsFilterRecursive)
                        query.ViewAttributes = "Scope=\"Recursive\"";
                }
                else if (!string.IsNullOrEmpty(ListViewFilter))
                {
                    try
                    {
                        using (SPWeb web = SPContext.Current.Site.OpenWeb(this.LookupWebId))
                        {
                            // Assumes LookupList and ListViewFilter hold GUIDs; any failure, such
                            // as a bad id or a missing view, is swallowed and null is returned.
                            SPView view = web.Lists[new Guid(this.LookupList)].Views[new Guid(ListViewFilter)];
                            if (view != null)
                            {
                                query = new SPQuery();
                                query.Query = view.Query;
                                // A non-default view scope is carried into the query, e.g.
                                // Scope="Recursive".
                                if (view.Scope != SPViewScope.Default)
                                    query.ViewAttributes = string.Format(CultureInfo.InvariantCulture, "Scope=\"{0}\"", view.Scope);
                            }
                        }
                    }
                    catch { }
                }
                return query;
            }
        }

        private string _MasterCascadeList;
        public string MasterCascadeList
        {
            get

            {
                if (!string.IsNullOrEmpty(_MasterCascadeList))
                    return _MasterCascadeList;
                object oText = this.GetCustomProperty(propertyNames[5]);
                _MasterCascadeList = Convert.ToString(oText);
                return _MasterCascadeList;
            }
            set
            {
                _MasterCascadeList = value;
                SetCustomProperty(propertyNames[5], value);

            }

        }
        private string _cascadeList;
        public string cascadeList
        {
            get

            {
                if (!string.IsNullOrEmpty(_cascadeList))
                    return _cascadeList;
                object oText = this.GetCustomProperty(propertyNames[6]);
                _cascadeList = Convert.ToString(oText);
                return _cascadeList;
            }
            set
            {
                _cascadeList = value;
                SetCustomProperty(propertyNames[6], value);

            }

        }

        private string _OtherColumns;
        public string OtherColumns
        {
            get

            {
                if (!string.IsNullOrEmpty(_OtherColumns))
                    return _OtherColumns;
                object oText = this.GetCustomProperty(propertyNames[7]);
                _OtherColumns = Convert.ToString(oText);
                return _OtherColumns;
            }
            set
            {
                _OtherColumns = value;
                SetCustomProperty(propertyNames[7], value);

            }

        }

        private string _AddNewItem;
        public string AddNewItem
        {
            get

            {
                if (!string.IsNullOrEmpty(_AddNewItem))
                    return _AddNewItem;
                object oText = this.GetCustomProperty(propertyNames[8]);
                _AddNewItem = Convert.ToString(oText);
                return _AddNewItem;
            }
            set
            {
                _AddNewItem = value;
                SetCustomProperty(propertyNames[8], value);

            }

        }
        private string _RowFilter;
        public string RowFilter
        {
            get

            {
                if (!string.IsNullOrEmpty(_RowFilter))
                    return _RowFilter;
                object oText = this.GetCustomProperty(propertyNames[9]);
                _RowFilter = Convert.ToString(oText);
                return _RowFilter;
            }
            set
            {
                _RowFilter = value;
                SetCustomProperty(propertyNames[9], value);

            }

        }
        private void SetFieldVariable(string Field, object value)
        {
            Type type = typeof(SPFieldLookup);
            // The named field is private in the lookup base type; if it is not found, nothing is
            // set.
            FieldInfo field = type.GetField(Field, BindingFlags.NonPublic | BindingFlags.Instance);
            if (field != null)
                field.SetValue(this, value);
        }
        /// <summary>
        /// Set the protected field lookupList of inner Microsoft.SharePoint.SPFieldLookup
        /// </summary>
        public string SetListID
        {
            set
            {
                // All three base fields are set together so the lookup list reads as already
                // assigned; value must be a GUID or the Guid constructor throws.
                SetFieldVariable("lookupListSet", true);
                SetFieldVariable("lookupList", value);
                SetFieldVariable("m_lookupListId", new Guid(value));
            }
        }

        /// <summary>
        /// the id of the lookup field as string
        /// </summary>
        public string LookupFieldId
        {
            get
            {
                // A GUID is returned normalised; otherwise the field is looked up by name and then
                // by static name.
                try { return new Guid(this.LookupField).ToString(); }
                catch { }
                SPField field = null;
                SPList list = GetList(this.LookupList);
                if (list != null)
                {
                    // GetField throws when no display or internal name matches.
                    try { field = list.Fields.GetField(this.LookupField); }
                    catch { }
                    if (field == null)
                        field = list.Fields.TryGetFieldByStaticName(this.LookupField);
                }
                if (field != null)
                    return field.Id.ToString();
                // Falls back to the stored value when the list or the field cannot be found.
                return this.LookupField;
            }
        }

        /// <summary>
        /// get the list from its id, title or url, in the lookup web
        /// </summary>
        private SPList GetList(string lst)
        {
            SPList looklist = null;
            // A value that is not a GUID and contains a slash, such as a list URL, is cut to its
            // last segment, e.g. "Lists/Tasks" becomes "Tasks".
            string listid = lst.Trim();
            bool isGuid = false;
            Guid gid = Guid.Empty;
            try
            {
                gid = new Guid(listid);
                isGuid = true;
            }
            catch { }
            if (!isGuid && listid.Contains("/"))
                listid = listid.Substring(listid.LastIndexOf('/') + 1);

            // Uses the parent list's web when there is one, otherwise the web of the current
            // request.
            SPWeb web = this.ParentList != null ? this.ParentList.ParentWeb : SPControl.GetContextWeb(System.Web.HttpContext.Current);
            if (this.LookupWebId == web.ID)
            {
                looklist = isGuid ? web.Lists[gid] : web.Lists.TryGetList(listid);
            }
            else
            {
                // A list in another web is opened under elevated privileges in a new site object;
                // the returned SPList belongs to that web, which is disposed before it is
                // returned.
                SPSecurity.RunWithElevatedPrivileges(delegate()
                {
                    using (SPSite site = new SPSite(SPContext.Current.Site.ID))
                    {
                        using (SPWeb lookupWeb = site.OpenWeb(this.LookupWebId))
                        {
                            looklist = isGuid ? lookupWeb.Lists[gid] : lookupWeb.Lists.TryGetList(listid);
                        }
                    }
                });
            }
            return looklist;
        }

        /// <summary>
        /// get the internal name of a field of the lookup list from its id
        /// </summary>
        public string getFieldNameByID(string fieldID)
        {
            Guid id;
            // A value that is not a GUID is returned as it is, taken as already being a name.
            try { id = new Guid(fieldID); }
            catch { return fieldID; }
            SPField field = null;
            SPList list = GetList(this.LookupList);
            if (list != null)
            {
                try { field = list.Fields[id]; }
                catch { }
            }
            if (field != null)
                return field.InternalName.ToString();
            return fieldID;
        }

        /// <summary>
        /// the id of the lookup list as string
        /// </summary>
        public string LookupListId
        {
            get
            {
                string listName = this.LookupList;
                // Special list names and braced GUIDs are returned as they are; only other values
                // are normalised or resolved.
                if (listName != "UserInfo" && listName != "Docs" && listName != "Self" && !listName.Trim().StartsWith("{"))
                {
                    try { return new Guid(listName).ToString(); }
                    catch { }
                    SPList list = GetList(listName);
                    if (list != null)
                        return list.ID.ToString();
                }
                return this.LookupList;
            }
        }

        public bool HasProperty(object thisclass, string PropertyName)
        {
            bool hasProperty = true;
            try
            {
                // Only checks that the object casts to BaseFieldControl; PropertyName itself is
                // not used.
                SPControlMode mode = ((BaseFieldControl)thisclass).ControlMode;
            }
            catch { hasProperty = false; }
            return hasProperty;
        }

    #endregion
    }
}
