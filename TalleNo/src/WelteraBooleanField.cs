/*
 * Defines a yes/no SharePoint field type with one extra custom property, FieldHide, and a custom
 * rendering control. Custom property reads and writes go through a WelteraProperty helper. In its
 * compatibility mode, values are kept as attributes of the field schema, reached by reflection on
 * non-public attribute methods. Otherwise they go to the normal custom property store. Both
 * constructors build the helper first, and OnUpdated passes it the property names after the base
 * update.
 */
using System;
using System.Web;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Security;
using System.Reflection;

namespace TalleNo
{
    /// <summary>
    /// Summary description for WelteraBooleanField.
    /// </summary>
    public class WelteraBooleanField : SPFieldBoolean
    {
        WelteraProperty welteraProperty;
        void init()
        {
            // The property helper and the reflection below are keyed to WelteraChoiceField, not
            // to this class.
            welteraProperty = new WelteraProperty(this, typeof(WelteraChoiceField));

        }
        public override void OnUpdated()
        {
            base.OnUpdated();
            welteraProperty.OnUpdated(propertyNames);
        }
        /// <summary>
        /// These methods hide the base ones rather than override them, so only calls through a
        /// WelteraBooleanField reference take the compatibility-mode path.
        /// </summary>
        public object GetCustomProperty(string name)
        {
            if (welteraProperty.IsInCompatibilityMode)
            {
                return welteraProperty.Translate(this.GetFieldAttribute(name));
            }

            return base.GetCustomProperty(name);
        }

        public void SetCustomProperty(string name, object value)
        {
            if (welteraProperty.IsInCompatibilityMode)
            {
                SetFieldAttribute(name, value as string);
            }
            // In compatibility mode the value is written both to the schema attribute and to the
            // custom property store.
            base.SetCustomProperty(name, value);
        }
        internal void SetFieldAttribute(string attribute, string value)
        {
            Type type = typeof(WelteraChoiceField);
            MethodInfo method = type.GetMethod("SetFieldAttributeValue", BindingFlags.NonPublic | BindingFlags.Instance);
            method.Invoke(this, new object[] { attribute, value });
        }
        internal string GetFieldAttribute(string attribute)
        {
            Type type = typeof(WelteraChoiceField);
            MethodInfo method = type.GetMethod("GetFieldAttributeValue", BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(string) }, null);
            object result = method.Invoke(this, new object[] { attribute });
            // A missing attribute reads as an empty string.
            if (result == null)
            {
                return string.Empty;
            }
            return result.ToString();
        }
        private readonly string[] propertyNames = new string[] { "FieldHide" };
        /// <summary>
        /// 初始化.
        /// </summary>
        public WelteraBooleanField(SPFieldCollection fields, string fieldName)
            : base(fields, fieldName)
        {
            init();
        }

        public WelteraBooleanField(SPFieldCollection fields, string typeName, string displayName)
            : base(fields, typeName, displayName)
        {
            init();
           
        }

        private string _FieldHide;

        public string FieldHide
        {
            get
            {
                // The cached value is reused only when non-empty, so an empty property is read
                // again on every get.
                if (!string.IsNullOrEmpty(_FieldHide)) return (_FieldHide);
                object value = GetCustomProperty(propertyNames[0]);
                // A missing custom property (null) reads as an empty string.
                _FieldHide = Convert.ToString(value);
                return _FieldHide;
            }
            set
            {
                _FieldHide = value;
                SetCustomProperty(propertyNames[0], value);
            }
        }

        public override BaseFieldControl FieldRenderingControl
        {
            [Microsoft.SharePoint.Security.SharePointPermissionAttribute(System.Security.Permissions.SecurityAction.LinkDemand, ObjectModel = true)]
            get
            {                
                // Each read builds a new control bound to this field by its internal name.
                BaseFieldControl fieldControl = new WelteraBooleanFieldControl();
                fieldControl.FieldName = InternalName;
                return fieldControl;
            }
        }

      


    }
}
