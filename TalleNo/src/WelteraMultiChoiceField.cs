/*
 * Defines a multi-choice SharePoint field, rendered by WelteraCheckBoxControl and implementing
 * IChoiceField, that keeps one extra setting, ToolTip. ToolTip is stored the same way as in the
 * number fields: as a raw field attribute in compatibility mode, and as a custom property in both
 * modes. MemoData presents Choices as one newline-separated text: reading it joins the choices,
 * and setting it replaces Choices with the trimmed non-empty lines and then calls UpdateInternal.
 */
using System;
using System.Reflection;
using System.Security.Permissions;

using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.WebControls;


namespace TalleNo
{
    public class WelteraMultiChoiceField : SPFieldMultiChoice, IChoiceField
    {
        WelteraProperty welteraProperty;

        public WelteraMultiChoiceField(SPFieldCollection fields, string fieldName) : base(fields, fieldName)
        {
            this.init();
        }
        public WelteraMultiChoiceField(SPFieldCollection fields, string typeName, string displayName) : base(fields, typeName, displayName)
        {
            this.init();
        }

        private void init()
        {
            this.welteraProperty = new WelteraProperty(this, typeof(WelteraMultiChoiceField));
        }

        public override void OnUpdated()
        {
            base.OnUpdated();
            // Runs after the base update, with the ToolTip property name.
            this.welteraProperty.OnUpdated(this.propertyNames);
        }

        public Object GetCustomProperty(String name)
        {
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

            base.SetCustomProperty(name, value);
        }

        internal void SetFieldAttribute(String attribute, String value)
        {
            Type t = typeof(WelteraMultiChoiceField);
            MethodInfo m = t.GetMethod("SetFieldAttributeValue", BindingFlags.Instance | BindingFlags.NonPublic);
            m.Invoke(this, new Object[] { attribute, value });
        }

        internal String GetFieldAttribute(String attribute)
        {
            Type t = typeof(WelteraMultiChoiceField);
            MethodInfo m = t.GetMethod("GetFieldAttributeValue", BindingFlags.Instance | BindingFlags.NonPublic, null, new Type[] { typeof(String) }, null);
            Object value = m.Invoke(this, new Object[] { attribute });

            if (value == null) return "";
            return value.ToString();
        }

        /// <summary>
        /// Index 0 is the ToolTip key.
        /// </summary>
        string[] propertyNames = new string[] { "ToolTip" };

        public override BaseFieldControl FieldRenderingControl
        {
            [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
            get
            {
                BaseFieldControl cont = new WelteraCheckBoxControl();
                cont.FieldName = base.InternalName;
                return cont;
            }
        }

        String _ToolTip;

        public string ToolTip
        {
            get
            {
                // An empty cached tooltip is treated as unset and read again.
                if(!string.IsNullOrEmpty(this._ToolTip))
                {
                    return this._ToolTip;
                }
                else
                {
                    Object objValue = this.GetCustomProperty(this.propertyNames[0]);
                    // A null result from GetCustomProperty outside compatibility mode reads as an
                    // empty string.
                    this._ToolTip = Convert.ToString(objValue);
                    return this._ToolTip;
                }
            }
            set
            {
                this._ToolTip = value;
                this.SetCustomProperty(this.propertyNames[0], value);
            }
        }

        String _MemoData;

        public String MemoData
        {
            get
            {
                // After a set, the raw text is returned as given; for example, "A\n\nB" comes back
                // unchanged rather than rebuilt from Choices.
                if(!string.IsNullOrEmpty(this._MemoData))
                {
                    return this._MemoData;
                }
                else
                {
                    this._MemoData = "";

                    // With Choices {"Red", "Blue"}, this builds "Red" + Environment.NewLine +
                    // "Blue".
                    for (int i = 0; i < this.Choices.Count; i++)
                    {
                        if(i > 0) this._MemoData += Environment.NewLine;
                        this._MemoData += this.Choices[i].ToString();
                    }

                    return this._MemoData;
                }
            }
            set
            {
                this._MemoData = value;

                // The existing choices are cleared first, so the new text replaces them rather
                // than adding to them.
                this.Choices.Clear();

                string[] arrTexts = value.Split('\n');
                for (int i = 0; i < arrTexts.Length; i++)
                {
                    // Trimming also drops the '\r' of CRLF lines, and blank lines are skipped.
                    arrTexts[i] = arrTexts[i].Trim();
                    if (!string.IsNullOrEmpty(arrTexts[i]))
                    {
                        this.Choices.Add(arrTexts[i]);
                    }
                }
                // The field is saved through UpdateInternal right after Choices is rebuilt.
                this.UpdateInternal();
            }
        }
    }
}
