/*
 * Tracks a per-field schema version in a SharePoint custom property and reports whether a field is
 * in compatibility mode, meaning its stored version is older than the class Version. Each field
 * type gets its own property name. Translate forwards text to a WelteraExtensions built with the
 * default language.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using System.Xml.Linq;

namespace TalleNo
{
    public class WelteraProperty
    {
        private SPField field;
        public static readonly Version Version = new Version("1.0.0.1");
        public bool _upgradingFlag = false;

        System.Type baseType = typeof(WelteraProperty);
        string CustomVersionPropName = "CustomVersion";
        /// <summary>
        /// Built with the parameterless constructor, so Translate uses language id 1033.
        /// </summary>
        WelteraExtensions ext = new WelteraExtensions();
        public WelteraProperty(SPField field, Type baseType)
        {
            this.field = field;
            this.baseType = baseType;
            // Suffixed with the field type name so each field type keeps its own version property,
            // for example "CustomVersionWelteraTextField".
            CustomVersionPropName += baseType.Name;
        }

        public string Translate(string text)
        {
            return ext.DoTrans(text);
        }

        private static void RemoveAttribute(XElement xField, string name)
        {
            if (xField.Attribute(name) != null)
            {
                xField.Attribute(name).Remove();
            }
        }
        public Version CurrentInstanceVersion
        {
            get
            {
                string version = field.GetCustomProperty(CustomVersionPropName) as string;
                if (string.IsNullOrEmpty(version))
                {
                    return new Version("1.0.0.0");
                }
                return new Version(version);
            }
        }

        public void UpgradeIfNecessary(string[] properties)
        {
            if (CurrentInstanceVersion < Version)
            {
            }
        }

        public bool IsInCompatibilityMode
        {
            get
            {
                return CurrentInstanceVersion < Version;
            }
        }

        /// <summary>
        /// OnUpdated reads this; while it is true, update notifications skip the upgrade check.
        /// </summary>
        public bool upgradingFlag
        {
            get { return _upgradingFlag; }
        }

        public void OnUpdated(string[] propertyNames)
        {
            // during upgrade it will actually update properties so avoid loop
            if (!upgradingFlag)
            {
                UpgradeIfNecessary(propertyNames);
            }
        }
    }
}
