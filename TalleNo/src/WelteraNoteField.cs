namespace TalleNo
{
    using System;
    using System.Runtime.InteropServices;
    using Microsoft.SharePoint;
    using System.Reflection;


    using Microsoft.SharePoint.Administration;
    using Microsoft.SharePoint.WebControls;
    using Microsoft.SharePoint.Utilities;
    using Microsoft.SharePoint.Security;


    /// <summary>
    /// The class of the  notes field
    /// </summary>
    /// <remarks>
    /// the GUID should be unique ,you can rename with another !
    /// </remarks>

    [Guid("C058606F-76A9-4833-B9E2-2D73DDBBE588")] //Field GUID that is used by others to identify your field
    public class WelteraNoteField : SPFieldMultiLineText
    {
    #region Globals

        // Note: These strings must match the strings declared for the "PropertySchema" element in the Fldtypes_XXX.xml file
        private string[] propertyNames = { "NullText" };

        WelteraProperty welteraProperty = null;
    #endregion

    #region "Constructors"
        /// <summary>
        /// constructor with field values
        /// </summary>

        /// <param name="fields">the collection of fields</param>

        /// <param name="fieldName">the field name </param>

        public WelteraNoteField(SPFieldCollection fields, string fieldName)
            : base(fields, fieldName)
        {

            initField();
        }
        private void initField()
        {
            // Created once per instance; both constructors call this, so the second call leaves
            // the existing helper in place.
            if (welteraProperty == null) // if first time 
                welteraProperty = new WelteraProperty(this, typeof(WelteraNoteField));
        }
        /// <summary>
        /// constructor with field properties
        /// </summary>

        /// <param name="fields">the collection of fields</param>

        /// <param name="typeName">the field type GUID </param>

        /// <param name="displayName">the field name </param>

        public WelteraNoteField(SPFieldCollection fields, string typeName, string displayName)
            : base(fields, typeName, displayName)
        {

            initField();
        }
        public override void OnUpdated()
        {
            // Apply the property settings to the field, because they may have changed after EnsureCustomProperties was called; 
            base.OnUpdated(); // core function must be called so field is apply to list schema 

            // Runs after base.OnUpdated so the base schema update happens first; welteraProperty
            // must already exist, which both constructors ensure.
            welteraProperty.OnUpdated( propertyNames);

        }

    #endregion

    #region Object properties and members

        // This is the property that is exposed to developers for setting a custom value.  It will cache the value in a
        // class level field, as well as set it as a custom property of the field so other objects that do not integrate
        // with this class would still get the value.

        public object GetCustomProperty(string name)
        {
            // In compatibility mode the value comes from the raw field attribute and is passed
            // through Translate, instead of the custom property store.
            if (this.welteraProperty.IsInCompatibilityMode)
            {
                return this.welteraProperty.Translate(GetFieldAttribute(name));
            }
            else
                return base.GetCustomProperty(name);
        }

        public void SetCustomProperty(string name, object value)
        {
            // In compatibility mode the value is written to the field attribute as well; a
            // non-string value becomes null there, and the custom property is always set too.
            if (this.welteraProperty.IsInCompatibilityMode)
            {
                SetFieldAttribute(name, value as string);
            }
            base.SetCustomProperty(name, value);
        }
        internal void SetFieldAttribute(string attribute, string value)
        {
            Type type = typeof(WelteraNoteField);
            // The base setter is non-public, so it is reached by reflection; if GetMethod finds
            // nothing, Invoke throws a NullReferenceException.
            MethodInfo method = type.GetMethod("SetFieldAttributeValue", BindingFlags.NonPublic | BindingFlags.Instance);
            method.Invoke(this, new object[] { attribute, value });
        }
        internal string GetFieldAttribute(string attribute)
        {
            Type type = typeof(WelteraNoteField);
            // The overload taking one string is chosen explicitly so the lookup is not ambiguous
            // between overloads.
            MethodInfo method = type.GetMethod("GetFieldAttributeValue", BindingFlags.NonPublic | BindingFlags.Instance, null, new Type[] { typeof(string) }, null);
            object oattribute = method.Invoke(this, new object[] { attribute });
            // A missing attribute is returned as an empty string, never null, so callers can call
            // ToString or compare without a null check.
            if (oattribute == null)
                return "";
            return oattribute.ToString();
        }
        private string _NullText;

        /// <summary>
        /// return the value of null text
        /// </summary>
        /// <remarks> 
        /// the custom property of Null text  is the internal storage of type string
        /// </remarks> 
        public string NullText
        {
            get

            {
                // The cache is only trusted when it is non-empty, so an empty value is read again
                // from the property store each time.
                if (!string.IsNullOrEmpty(_NullText))
                    return _NullText;
                object oText = this.GetCustomProperty(propertyNames[0]);
                // A missing custom property (null) reads as an empty string, as compatibility mode
                // does.
                _NullText = Convert.ToString(oText);
                return _NullText;
            }
            set
            {
                _NullText = value;
                SetCustomProperty(propertyNames[0], value);

            }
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
            [SharePointPermission(System.Security.Permissions.SecurityAction.LinkDemand, ObjectModel = true)]
            get

            {
                BaseFieldControl renderer;
                // Rich text notes use the standard rich text control; only plain notes get the
                // custom control with null text.
                if (this.RichText)
                    renderer = new RichTextField();

                else
                    renderer = new WelteraNoteFieldControl();

                renderer.FieldName = this.InternalName;
                return renderer;
            }
        }

        /// <summary>
        /// Gets the value as which the field is rendered on a display form.
        /// In this case we want just access the value
        /// </summary>
        /// <param name="value">The stored value of the field.</param>
        /// <returns>An <see cref="Object"/> that contains the field value, or an empty string if the value is null or empty.</returns>
        public override object GetFieldValue(string value)
        {

            if (string.IsNullOrEmpty(value))
                return string.Empty;

            return (value);

        }

        /// <summary>
        /// Validates the value of the field and returns it as a <see cref="string"/>.
        /// </summary>
        /// <param name="value">An <see cref="Object"/> that contains the value of the field.</param>
        /// <returns>The value of the field as a <see cref="string"/>, or an empty string for a null value
        /// </returns>
        public override string GetValidatedString(object value)
        {
            // A required field rejects null and any value whose text is empty, before the null
            // check below turns null into an empty string.
            if (this.Required && (value == null || string.IsNullOrEmpty(value.ToString())))
                throw new SPFieldValidationException(SPResource.GetString("MissingRequiredField"));
            if (value == null)
                return string.Empty;
            return value.ToString();

        }
    #endregion
    }
}
