// Stand-in for SharePoint Server's field type registration: the FieldType entries of the hive's
// TEMPLATE/XML/fldtypes*.xml files (read on each use, files in name order, the first entry of a
// TypeName counts), found by TypeName through SPWeb.FieldTypeDefinitionCollection. The field
// collection's CreateNewField makes a field of a registered type from its FieldTypeClass.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.SharePoint.Utilities;

namespace Microsoft.SharePoint
{
    public partial class SPFieldTypeDefinition
    {
        readonly XElement fieldType;

        internal SPFieldTypeDefinition(XElement fieldType) { this.fieldType = fieldType; }

        public string TypeName { get { return Setting("TypeName"); } }
        public string ParentType { get { return Setting("ParentType"); } }
        /// <summary>The field class's assembly-qualified name.</summary>
        public string FieldTypeClass { get { return Setting("FieldTypeClass"); } }
        /// <summary>The URL of the type's column settings editor (an IFieldEditor user control), or null.</summary>
        public string FieldEditorUserControl { get { return Setting("FieldEditorUserControl"); } }

        string Setting(string name)
        {
            XElement field = fieldType.Elements("Field").FirstOrDefault(f => (string)f.Attribute("Name") == name);
            return field == null ? null : field.Value.Trim();
        }

        /// <summary>A new field of this type, made through its class's (SPFieldCollection, typeName, displayName) constructor.</summary>
        internal SPField CreateField(SPFieldCollection fields, string displayName)
        {
            return (SPField)Activator.CreateInstance(Type.GetType(FieldTypeClass, true), fields, TypeName, displayName);
        }
    }

    public partial class SPFieldTypeDefinitionCollection
    {
        /// <summary>The registration of the type, or null when no file registers it.</summary>
        public SPFieldTypeDefinition this[string typeName]
        {
            get
            {
                string folder = SPUtility.GetVersionedGenericSetupPath(Path.Combine("TEMPLATE", "XML"), 15);
                if (!Directory.Exists(folder))
                    return null;
                return Directory.GetFiles(folder, "fldtypes*.xml").OrderBy(f => f, StringComparer.Ordinal)
                    .SelectMany(f => XDocument.Load(f).Root.Elements("FieldType"))
                    .Select(t => new SPFieldTypeDefinition(t)).FirstOrDefault(t => t.TypeName == typeName);
            }
        }
    }

    public partial class SPWeb
    {
        public SPFieldTypeDefinitionCollection FieldTypeDefinitionCollection { get { return new SPFieldTypeDefinitionCollection(); } }
    }
}
