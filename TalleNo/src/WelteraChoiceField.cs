/*
 * Extends the SharePoint choice field with two extra stored settings, a tooltip and a
 * choice-import mode, and picks a drop-down or radio-button edit control from the field's edit
 * format. Custom properties pass through a WelteraProperty helper; in its compatibility mode they
 * are also read from and written to field attributes through reflection. When mappings exist,
 * stored values that parse as numbers are read back as 1-based indexes into Choices. The tooltip
 * and import settings are cached after the first non-empty read, and OnUpdated hands their names
 * to the helper after the base update.
 */
using System;
using System.Collections.Specialized;

using System.Web.UI;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.WebControls;

namespace TalleNo
{
    /// <summary>
    /// Receives the old value and may replace the new one through the by-reference parameter.
    /// </summary>
    public delegate void FormatValueHandler(string oldValue, ref string newValue);

    public class WelteraChoiceField : SPFieldChoice, IChoiceField
    {

        /// <summary>
        /// Index 0 is the tooltip key and index 1 the import-choices key; the ToolTip and
        /// ImportChoices properties read them by position.
        /// </summary>
        private readonly string[] propertyNames = new string[] {
                    "ToolTip",
                    "ImportChoices",
                    };

        private WelteraProperty welteraProperty;

        private void init()
        {
            welteraProperty = new WelteraProperty(this, typeof(WelteraChoiceField));
        }

        public WelteraChoiceField(SPFieldCollection fields, string fieldName)
            : base(fields, fieldName)
        {
            init();
        }

        public WelteraChoiceField(SPFieldCollection fields, string typeName, string displayName)
            : base(fields, typeName, displayName)
        {
            init();
        }

        public override void OnUpdated()
        {
            base.OnUpdated();
            // Runs only after the base update has finished, passing the names of both extra
            // properties.
            welteraProperty.OnUpdated(propertyNames);
        }

        /// <summary>
        /// Declares a new method with the same signature as the base one, so calls made through
        /// this class's type reach this version. In compatibility mode the value comes from the
        /// field attribute of that name, passed through the helper's Translate; otherwise it comes
        /// from the base store.
        /// </summary>
        public object GetCustomProperty(string name)
        {

            if (welteraProperty.IsInCompatibilityMode)
            {
                return welteraProperty.Translate(GetFieldAttribute(name));
            }

            return base.GetCustomProperty(name);
        }

        public void SetCustomProperty(string name, object value)
        {

            // In compatibility mode the value is also written as a field attribute; a value that
            // is not a string is written as null.
            if (welteraProperty.IsInCompatibilityMode)
            {
                SetFieldAttribute(name, value as string);
            }

            // Runs in both modes, so the base store always receives the value too.
            base.SetCustomProperty(name, value);
        }

        internal void SetFieldAttribute(string attribute, string value)
        {

            Type type = typeof(WelteraChoiceField);

            // Looks up the non-public instance method by name and invokes it on this field. If the
            // lookup finds nothing, method is null and the Invoke call throws.
            System.Reflection.MethodInfo method = type.GetMethod("SetFieldAttributeValue", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            method.Invoke(this, new object[] { attribute, value });
        }

        internal string GetFieldAttribute(string attribute)
        {

            Type type = typeof(WelteraChoiceField);

            // Asks for the overload that takes a single string, so another overload with the same
            // name is not picked.
            System.Reflection.MethodInfo method = type.GetMethod("GetFieldAttributeValue", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance, null, new Type[] { typeof(string) }, null);
            object val = method.Invoke(this, new object[] { attribute });

            // A missing attribute reads as an empty string rather than null.
            if (val == null)
            {
                return string.Empty;
            }

            return val.ToString();
        }

        /// <summary>
        /// Returns the type of control that is used to render the field's value when it is in Edit mode.
        /// </summary>
        /// <value></value>
        /// <returns>A <see cref="T:Microsoft.SharePoint.WebControls.BaseFieldControl"></see> object.</returns>
        public override BaseFieldControl FieldRenderingControl
        {
            [SharePointPermission(System.Security.Permissions.SecurityAction.LinkDemand, ObjectModel = true)]
            get
            {
                BaseFieldControl baseField;


                // Only RadioButtons gets the radio control; Dropdown and every other format get
                // the drop-down.
                switch (base.EditFormat)
                {
                    case SPChoiceFormatType.Dropdown:
                        baseField = new WelteraDropDownControl();
                        break;
                    case SPChoiceFormatType.RadioButtons:
                        baseField = new WelteraRadioButtonControl();
                        break;
                    default:
                        baseField = new WelteraDropDownControl();
                        break;
                }
                // Binds the new control to this field by its internal name.
                baseField.FieldName = InternalName;
                return baseField;
            }
        }
        /// <summary>
        /// Gets the value of the field as the type of the corresponding field class. 
        /// </summary>
        /// <param name="value">A <strong>String</strong> that contains the field value.
        /// </param>
        /// <returns>
        /// A <strong>String</strong> that contains the field value; if mappings exist and the value is a choice index, the text of that choice.
        /// </returns>
        public override object GetFieldValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return null;
            }

            // support for multi language
            if (this.Mappings != null)
            {
                try
                {
                    // Treats the stored text as a 1-based choice number, for example "2" becomes
                    // Choices[1]. Text such as "Red" fails to parse, and "0" gives index -1, which
                    // is out of range. The empty catch swallows both, so the value is returned
                    // unchanged.
                    int i = int.Parse(value);
                    value = this.Choices[i - 1].ToString();
                }
                catch { }
            }

            return value;
        }

        public override string GetFieldValueAsText(object value)
        {
            string txtVal = base.GetFieldValueAsText(value);

            // support for multi language
            if (this.Mappings != null)
            {
                try
                {
                    // A null value throws here; the catch keeps the base text in that case and
                    // when parsing or indexing fails.
                    int i = int.Parse(value.ToString());
                    txtVal = this.Choices[i - 1].ToString();
                }
                catch { }
            }
            return txtVal;
        }

        public string MemoData
        {
            get
            {
                // A cached non-empty value wins; otherwise the choices are joined one per line
                // with Environment.NewLine and cached.
                if (!string.IsNullOrEmpty(_MemoData))
                {
                    return _MemoData;
                }
                _MemoData = "";
                for (int i = 0; i < this.Choices.Count; i++)
                {
                    if (i > 0)
                    {
                        _MemoData += Environment.NewLine;
                    }
                    _MemoData = _MemoData + this.Choices[i].ToString();
                }
                return _MemoData;
            }
            set
            {

                // The cache keeps the raw input, not the normalised list built below.
                _MemoData = value;
                this.Choices.Clear();
                // Splits on line feeds only. The Trim also strips a trailing carriage return, so
                // "A\r\n\r\nB " yields the choices A and B, and blank lines are dropped.
                string[] lines = value.Split(new char[] { '\n' });
                for (int i = 0; i < lines.Length; i++)
                {
                    lines[i] = lines[i].Trim();
                    if (!string.IsNullOrEmpty(lines[i]))
                    {
                        this.Choices.Add(lines[i]);
                    }
                }

                this.UpdateInternal();

            }
        }

        private string _MemoData;

        public string[] allChoices
        {
            // Returns a copy of the choices; editing the array does not change the field.
            get
            {
                StringCollection choices = this.Choices;
                string[] result = new string[this.Choices.Count];

                choices.CopyTo(result, 0);

                return result;
            }
            set
            {

                // Clears both choice stores. A null value leaves the field with no choices, and no
                // update is issued here.
                this.NodeChoices.RemoveAll();
                StringCollection choices = this.Choices;
                choices.Clear();
                if (value != null)
                {
                    choices.AddRange(value);
                }
            }
        }

        #region tooltip property

        public string ToolTip
        {
            get
            {
                // An empty cached value is not treated as cached, so an unset tooltip is read from
                // the property store again on every get.
                if (!string.IsNullOrEmpty(_ToolTip))
                {
                    return _ToolTip;
                }

                // When the stored property is missing, value is null and reads as an empty string.
                object value = this.GetCustomProperty(this.propertyNames[0]);

                _ToolTip = Convert.ToString(value);
                return _ToolTip;
            }
            set
            {
                _ToolTip = value;
                // Updates the cache first, then stores the value through this class's
                // SetCustomProperty, which takes compatibility mode into account.
                SetCustomProperty(this.propertyNames[0], value);
            }
        }

        private string _ToolTip;

        #endregion

        #region import choices property

        public string ImportChoices
        {
            get
            {
                // Uses the same caching rule as ToolTip. The drop-down control compares the result
                // with "list" and "workflow".
                if (!string.IsNullOrEmpty(_ImportChoices))
                {
                    return _ImportChoices;
                }

                object choices = this.GetCustomProperty(this.propertyNames[1]);

                _ImportChoices = Convert.ToString(choices);
                return _ImportChoices;
            }
            set
            {
                _ImportChoices = value;
                SetCustomProperty(this.propertyNames[1], value);
            }
        }

        private string _ImportChoices;

        #endregion




    }
}
