/*
 * Declares an empty WelteraField class and a date-time SharePoint field type with one custom
 * property, NullText, and its own rendering control. Custom properties go through a
 * WelteraProperty helper. In compatibility mode the helper keeps them as schema attributes,
 * reached by reflection on non-public attribute methods. JSLink picks the client script: none in
 * edit and new mode, and the configured link when one is set. Otherwise it returns a date-only
 * script or the standard client templates file.
 */
using System;
using System.Security.Permissions;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.WebControls;
using System.Web.UI;
using System.Reflection;

namespace TalleNo
{
    public class WelteraField
    {
        public WelteraField() { }
    }

    public class WelteraDateTimeField : SPFieldDateTime
    {
        const string JSLinkUrl = "~site/_controltemplates/15/TalleNo/DateTimeJSLink.js";

        #region CustomProperty
        private WelteraProperty welteraProperty;
        private void init()
        {
            // The helper is created in both constructors, so it exists before OnUpdated or any
            // custom property access uses it.
            welteraProperty = new WelteraProperty(this, typeof(WelteraDateTimeField));
        }
        public override void OnUpdated()
        {
            base.OnUpdated();
            welteraProperty.OnUpdated(propertyNames);
        }
        /// <summary>
        /// In compatibility mode the value is read from the field's schema attribute through
        /// WelteraProperty.Translate instead of the custom property store.
        /// </summary>
        public object GetCustomProperty(string name)
        {
            if (welteraProperty.IsInCompatibilityMode)
            {
                return welteraProperty.Translate(this.GetFieldAttribute(name));
            }
            
            return base.GetCustomProperty(name);
        }

        /// <summary>
        /// In compatibility mode the value goes both to the schema attribute and to the custom
        /// property store. These methods hide the base ones rather than override them, so calls
        /// through an SPField reference reach the base methods instead.
        /// </summary>
        public void SetCustomProperty(string name, object value)
        {
            if (welteraProperty.IsInCompatibilityMode)
            {
                SetFieldAttribute(name, value as string);
            }
            base.SetCustomProperty(name, value);
        }
        internal void SetFieldAttribute(string attribute, string value)
        {
            Type type = typeof(WelteraDateTimeField);
            MethodInfo method = type.GetMethod("SetFieldAttributeValue", BindingFlags.NonPublic | BindingFlags.Instance);
            method.Invoke(this, new object[] { attribute, value });
        }
        internal string GetFieldAttribute(string attribute)
        {
            Type type = typeof(WelteraDateTimeField);
            MethodInfo method = type.GetMethod("GetFieldAttributeValue", BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(string) }, null);
            object result = method.Invoke(this, new object[] { attribute });
            // A missing attribute reads as an empty string.
            if (result == null)
            {
                return "";
            }
            return result.ToString();
        }
        #endregion

        private string[] propertyNames = new string[] { "NullText" };

        /// <summary>
        /// Initializes a new instance of the field.
        /// </summary>
        /// <param name="fields">The collection.</param>
        /// <param name="fieldName">Name of the field.</param>
        public WelteraDateTimeField(
            SPFieldCollection fields, string fieldName)
            : base(fields, fieldName)
        {
            init();
        }

        public WelteraDateTimeField(
            SPFieldCollection fields, string typeName, string displayName)
            : base(fields, typeName, displayName)
        {
            init();
            
        }

        /// <summary>
        /// Returns a rendering control based on the type of rendering
        /// needed (display, edit, new).
        /// </summary>
        public override BaseFieldControl
          FieldRenderingControl
        {
            [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
            get
            {
                BaseFieldControl fieldControl = 
                    new WelteraDateTimeFieldControl();


                fieldControl.FieldName = InternalName;
                return fieldControl;
            }
        }

        #region custom property

        private string _NullText;

        //----------------------------------------------------------
        // Custom Property Definitions
        //----------------------------------------------------------


        public string NullText
        {
            get
            {
                // The cached text is reused only when non-empty, so an unset NullText is read from
                // the property store on every get.
                if (!string.IsNullOrEmpty(_NullText)) return (_NullText);
                object value = GetCustomProperty(propertyNames[0]);
                // A missing custom property (null) reads as an empty string.
                _NullText = Convert.ToString(value);
                return _NullText;
            }
            set
            {
                _NullText = value;
                SetCustomProperty(propertyNames[0], value);
            }
        }

      


        #endregion

        /// <summary>
        /// Returns false when reading ControlMode throws, including when thisclass is not a
        /// BaseFieldControl and the cast gives null. Otherwise it returns true.
        /// </summary>
        public  bool HasProperty(object thisclass, string PropertyName)
        {
            bool ret = true;
            try
            {
                object v = (thisclass as BaseFieldControl).ControlMode;
            }
            catch
            {
                ret = false;
            }

            return ret;
        }


        public override string JSLink
        {
            get
            {
                string value = base.JSLink;

                // The exact type checks leave subclasses out of both special cases, so they get
                // only the base JSLink or an empty string. Each FieldRenderingControl read here
                // builds a new control.
                if (this.GetType() == typeof(WelteraDateTimeField)
                    && this.FieldRenderingControl.GetType() == typeof(WelteraDateTimeFieldControl)
                    && HasProperty(this.FieldRenderingControl,"ControlMode")
                    )
                {
                    if (this.FieldRenderingControl.ControlMode == SPControlMode.Edit || this.FieldRenderingControl.ControlMode == SPControlMode.New)
                    {
                        // In edit and new mode the empty result wins even over a value set through
                        // the setter.
                        return string.Empty;
                    }
                }

                // Outside those modes, an explicitly set JSLink wins over the defaults below.
                if (!string.IsNullOrEmpty(value)) return value;
                if (this.GetType() == typeof(WelteraDateTimeField) && this.FieldRenderingControl.GetType() == typeof(WelteraDateTimeFieldControl))
                {
                    // Example: a DateOnly field with no JSLink of its own gets JSLinkUrl, and a
                    // field with the DateTime format gets clienttemplates.js.
                    if (this.DisplayFormat == SPDateTimeFieldFormatType.DateOnly)
                    {
                        return JSLinkUrl;
                    }
                    else {
                        return "clienttemplates.js";
                    }
                    
                }
                return string.Empty;
            }
            set
            {
                base.JSLink = value;
            }
        }

        
        
    }
}
