/*
 * Implements a whole-number SharePoint field, rendered by WelteraIntegerFieldControl, that reports
 * int as its value type. NullText and MaxLength are cached in fields and loaded through the hiding
 * GetCustomProperty, which in WelteraProperty's compatibility mode reads a raw field attribute by
 * reflection instead of the custom property. SetCustomProperty writes that attribute in
 * compatibility mode and the custom property in both modes. OnUpdated passes both property names
 * to WelteraProperty after the base update.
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
    /// <summary>
    /// Whole-number field that keeps NullText and MaxLength as extra settings, stored the same way
    /// as in WelteraDoubleField.
    /// </summary>
    public class WelteraIntegerField : SPFieldNumber
    {
        WelteraProperty welteraProperty;

        public WelteraIntegerField(SPFieldCollection fields, string fieldName) : base(fields, fieldName)
        {
            this.init();
        }
        public WelteraIntegerField(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName)
        {
            this.init();
        }

        private void init()
        {
            this.welteraProperty = new WelteraProperty(this, typeof(WelteraIntegerField));
        }

        public override void OnUpdated()
        {
            base.OnUpdated();
            // Runs after the base update, with both extra property names.
            this.welteraProperty.OnUpdated(this.propertyNames);
        }

        public Object GetCustomProperty(String name)
        {
            if(this.welteraProperty.IsInCompatibilityMode)
            {
                // In compatibility mode the attribute text goes through Translate, so MaxLength
                // may arrive here as a string.
                return this.welteraProperty.Translate(this.GetFieldAttribute(name));
            }

            return base.GetCustomProperty(name);
        }

        public void SetCustomProperty(String name, Object value)
        {
            if (this.welteraProperty.IsInCompatibilityMode)
            {
                // A MaxLength int is written to the attribute as its text, so reads in
                // compatibility mode find it.
                this.SetFieldAttribute(name, value == null ? null : value.ToString());
            }

            // The custom property is written in both modes.
            base.SetCustomProperty(name, value);
        }

        internal void SetFieldAttribute(String attribute, String value)
        {
            Type t = typeof(WelteraIntegerField);
            MethodInfo m = t.GetMethod("SetFieldAttributeValue", BindingFlags.Instance | BindingFlags.NonPublic);
            m.Invoke(this, new Object[] { attribute, value });
        }

        internal String GetFieldAttribute(String attribute)
        {
            Type t = typeof(WelteraIntegerField);
            MethodInfo m = t.GetMethod("GetFieldAttributeValue", BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(String) }, null);
            Object value = m.Invoke(this, new Object[] { attribute });

            // A missing attribute reads as an empty string, which MaxLength then turns into 0.
            if (value == null) return "";
            return value.ToString();
        }

        /// <summary>
        /// Index 0 is NullText and index 1 is MaxLength.
        /// </summary>
        string[] propertyNames = new string[] { "NullText", "MaxLength" };

        public override Type FieldValueType
        {
            get
            {
                return typeof(int);
            }
        }

        public override BaseFieldControl FieldRenderingControl
        {
            [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
            get
            {
                BaseFieldControl cont = new WelteraIntegerFieldControl();
                cont.FieldName = base.InternalName;
                return cont;
            }
        }

        String _NullText;

        public string NullText
        {
            get
            {
                // An empty cached value is treated as unset and read again.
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
                this._NullText = value;
                this.SetCustomProperty(this.propertyNames[0], value);
            }
        }
        
        int _MaxLength;

        public int MaxLength
        {
            get
            {
                // Only a positive cached value is trusted; 0 or a negative value makes the getter
                // read the property again.
                if (this._MaxLength > 0)
                {
                    return this._MaxLength;
                }
                else
                {
                    Object objMaxLength = this.GetCustomProperty(this.propertyNames[1]);

                    try
                    {
                        // A null property converts to 0; text such as "" or "abc" throws, and the
                        // catch also gives 0.
                        this._MaxLength = Convert.ToInt32(objMaxLength);
                    }
                    catch
                    {
                        this._MaxLength = 0;
                    }
                    return this._MaxLength;
                }
            }
            set
            {
                // Setting 0 or less is stored, but the getter will still read the stored property
                // again.
                this._MaxLength = value;
                this.SetCustomProperty(this.propertyNames[1], value);
            }
        }

        
    }
}
