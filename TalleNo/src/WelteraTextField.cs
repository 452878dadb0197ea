/*
 * Defines a SharePoint text field type with four extra settings, NullText, Mask, ErrorText and
 * Regex, each kept as a custom property and cached in a private string. Reads and writes go
 * through hiding versions of GetCustomProperty and SetCustomProperty, which consult a
 * WelteraProperty. While the field's stored version is older than the current one, values are read
 * from and written to the field's schema attributes through reflection, and reads pass through
 * Translate.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using Microsoft.SharePoint.Security;
using System.Web.UI.WebControls;
using System.Reflection;

namespace TalleNo
{
    [Guid("34d73308-01aa-4917-9ee4-eecc8f65a3c9")] 
    public class WelteraTextField : SPFieldText
    {
        #region Private Vars

        private WelteraProperty welteraProperty;

        private string _NullText;
        private string _Mask;
        private string _ErrorText;
        private string _Regex;

        #endregion

        #region Constructors

        public WelteraTextField(SPFieldCollection fields, string fieldName)
            : base(fields, fieldName)
        {
            init();
        }

        public WelteraTextField(SPFieldCollection fields, string typeName, string displayName)
            : base(fields, typeName, displayName)
        {
            init();
        }

        #endregion

        private void init()
        {
            welteraProperty = new WelteraProperty(this, typeof(WelteraTextField));
        }

        #region Field Render
        
        /// <summary>
        /// Each read returns a new WelteraTextFieldControl, bound to this field by its internal
        /// name.
        /// </summary>
        public override BaseFieldControl FieldRenderingControl
        {
            [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
            get
            {
                BaseFieldControl fieldControl = new WelteraTextFieldControl();

                fieldControl.FieldName = InternalName;

                return fieldControl;
            }
        }

        #endregion

        #region Data Format

        /// <summary>
        /// Null and empty both come back as an empty string, so callers never receive null.
        /// </summary>
        public override object GetFieldValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return string.Empty;
            }

            return value;
        }

        /// <summary>
        /// A null value is stored as an empty string; anything else is stored as its ToString.
        /// </summary>
        public override string GetValidatedString(object value)
        {
            if (value == null)
            {
                return string.Empty;
            }

            return value.ToString();
        }

        #endregion

        #region Properties

        /// <summary>
        /// The array order fixes the indices the accessors use, from 0 for NullText to 3 for Regex,
        /// and the whole array is handed to WelteraProperty on update.
        /// </summary>
        string[] propertyNames = { "NullText", "Mask", "ErrorText", "Regex" };

        #region NullText

        public string NullText
        {
            get
            {
                // Only a non-empty cache is trusted; an empty value is re-read from the stored
                // property on every access, and the other three accessors follow the same pattern.
                if (!string.IsNullOrEmpty(_NullText))
                {
                    return _NullText;
                }

                var result = GetCustomProperty(propertyNames[0]);

                // A missing custom property (null) reads as an empty string.
                _NullText = Convert.ToString(result);

                return _NullText;
            }

            set
            {
                _NullText = value;
                // Both the cache and the stored property are updated, so a later read of a
                // non-empty value skips the lookup.
                SetCustomProperty(propertyNames[0], value);
            }
        }

        #endregion

        #region Mask

        public string Mask
        {
            get
            {
                if (!string.IsNullOrEmpty(_Mask))
                {
                    return _Mask;
                }

                var result = GetCustomProperty(propertyNames[1]);

                _Mask = Convert.ToString(result);

                return _Mask;
            }

            set
            {
                _Mask = value;
                SetCustomProperty(propertyNames[1], value);
            }
        }

        #endregion

        #region ErrorText

        public string ErrorText
        {
            get
            {
                if (!string.IsNullOrEmpty(_ErrorText))
                {
                    return _ErrorText;
                }

                var result = GetCustomProperty(propertyNames[2]);

                _ErrorText = Convert.ToString(result);

                return _ErrorText;
            }

            set
            {
                _ErrorText = value;
                SetCustomProperty(propertyNames[2], value);
            }
        }

        #endregion

        #region Regex

        public string Regex
        {
            get
            {
                if (!string.IsNullOrEmpty(_Regex))
                {
                    return _Regex;
                }

                var result = GetCustomProperty(propertyNames[3]);

                _Regex = Convert.ToString(result);

                return _Regex;
            }

            set
            {
                _Regex = value;
                SetCustomProperty(propertyNames[3], value);
            }
        }

        #endregion

        #endregion

        public override void OnUpdated()
        {
            base.OnUpdated();
            // Base handling runs first; then WelteraProperty receives the property names.
            welteraProperty.OnUpdated(propertyNames);
        }

        /// <summary>
        /// This hides the base method rather than overriding it, so only calls made through a
        /// WelteraTextField reference, such as those in the accessors above, take this path. In
        /// compatibility mode, the value comes from the schema attribute of the same name,
        /// translated.
        /// </summary>
        public new object GetCustomProperty(string name)
        {
            if (welteraProperty.IsInCompatibilityMode)
            {
                return welteraProperty.Translate(GetFieldAttribute(name));
            }
            else
            {
                return base.GetCustomProperty(name);
            }
        }

        public new void SetCustomProperty(string name, object value)
        {
            if (welteraProperty.IsInCompatibilityMode)
            {
                // In compatibility mode the value is written to the schema attribute as well;
                // through the as cast, a value that is not a string becomes null there.
                SetFieldAttribute(name, value as string);
            }

            base.SetCustomProperty(name, value);
        }

        internal void SetFieldAttribute(string attribute, string value)
        {
            Type type = typeof(WelteraTextField);
            // Looks up the non-public SetFieldAttributeValue method by name through reflection and
            // invokes it on this field.
            MethodInfo methodInfo = type.GetMethod("SetFieldAttributeValue", BindingFlags.NonPublic | BindingFlags.Instance);
            methodInfo.Invoke(this, new object[] { attribute, value });
        }

        internal string GetFieldAttribute(string attribute)
        {
            Type type = typeof(WelteraTextField);
            MethodInfo methodInfo = type.GetMethod("GetFieldAttributeValue", BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(string) }, null);
            object result = methodInfo.Invoke(this, new object[] { attribute });
            // A missing attribute gives null, which is returned as an empty string.
            if (result == null)
                return "";
            else
                return result.ToString();
        }
    }
}
