/*
 * Defines a SharePoint number field with a double value type, rendered by
 * WelteraDoubleFieldControl, that stores one extra setting, NullText. Its GetCustomProperty and
 * SetCustomProperty hide the base methods rather than override them, so callers holding an SPField
 * reference reach the base versions. In WelteraProperty's compatibility mode they read and write a
 * raw field attribute through the base class's non-public GetFieldAttributeValue and
 * SetFieldAttributeValue by reflection. OnUpdated hands the property names to WelteraProperty
 * after the base update.
 */
using System;
using System.Reflection;
using System.Security.Permissions;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;

namespace TalleNo
{
    public class WelteraDoubleField : SPFieldNumber
    {
        /// <summary>
        /// Created in both constructors through init, so it exists before any property access.
        /// </summary>
        WelteraProperty welteraProperty;

        public WelteraDoubleField(SPFieldCollection fields, string fieldName) : base(fields, fieldName)
        {
            this.init();
        }
        public WelteraDoubleField(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName)
        {
            this.init();
        }

        private void init()
        {
            this.welteraProperty = new WelteraProperty(this, typeof(WelteraDoubleField));
        }

        public override void OnUpdated()
        {
            base.OnUpdated();
            // Runs after the base update, with the names of the extra properties this field keeps.
            this.welteraProperty.OnUpdated(this.propertyNames);
        }

        public Object GetCustomProperty(String name)
        {
            // In compatibility mode the raw attribute text is read and passed through Translate
            // instead of the custom property.
            if(this.welteraProperty.IsInCompatibilityMode)
            {
                return this.welteraProperty.Translate(this.GetFieldAttribute(name));
            }

            return base.GetCustomProperty(name);
        }

        public void SetCustomProperty(String name, Object value)
        {
            if (this.welteraProperty.IsInCompatibilityMode)
            {
                // A value that is not a string is written to the attribute as null.
                this.SetFieldAttribute(name, value as string);
            }

            // The custom property is written in both modes.
            base.SetCustomProperty(name, value);
        }

        internal void SetFieldAttribute(String attribute, String value)
        {
            Type t = typeof(WelteraDoubleField);
            // The method is looked up by name on each call and invoked on this instance.
            MethodInfo m = t.GetMethod("SetFieldAttributeValue", BindingFlags.Instance | BindingFlags.NonPublic);
            m.Invoke(this, new Object[] { attribute, value });
        }

        internal String GetFieldAttribute(String attribute)
        {
            Type t = typeof(WelteraDoubleField);
            MethodInfo m = t.GetMethod("GetFieldAttributeValue", BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(String) }, null);
            Object value = m.Invoke(this, new Object[] { attribute });

            // A missing attribute reads as an empty string, never null.
            if (value == null) return "";
            return value.ToString();
        }

        /// <summary>
        /// Index 0 is the NullText key used by the property below.
        /// </summary>
        string[] propertyNames = new string[] { "NullText" };

        public override Type FieldValueType
        {
            get
            {
                return typeof(Double);
            }
        }

        public override BaseFieldControl FieldRenderingControl
        {
            [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
            get
            {
                BaseFieldControl cont = new WelteraDoubleFieldControl();
                cont.FieldName = base.InternalName;
                return cont;
            }
        }

        String _NullText;

        public string NullText
        {
            get
            {
                // An empty cached value counts as unset, so an empty NullText is read again on
                // every access.
                if(!string.IsNullOrEmpty(this._NullText))
                {
                    return this._NullText;
                }
                else
                {
                    Object objValue = this.GetCustomProperty(this.propertyNames[0]);
                    // A null result from GetCustomProperty outside compatibility mode reads as an
                    // empty string.
                    this._NullText = Convert.ToString(objValue);
                    return this._NullText;
                }
            }
            set
            {
                // The cache and the stored property are updated together.
                this._NullText = value;
                this.SetCustomProperty(this.propertyNames[0], value);
            }
        }
    }
}
