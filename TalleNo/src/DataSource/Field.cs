/*
 * Holds one id and name pair as strings. The designer attributes let a property grid show it as an
 * expandable object and tell the parent when either value changes. The one-argument constructor
 * leaves the id empty.
 */
using System.ComponentModel;

namespace TalleNo.DataSource
{
    [TypeConverter(typeof(ExpandableObjectConverter))]
    public class Field
    {
        private string id = string.Empty;

        private string name = string.Empty;

        public Field()
        {
        }

        public Field(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The name goes through its property setter, while the id is written straight to the
        /// backing field.
        /// </summary>
        public Field(string name, string id)
        {
            Name = name;
            this.id = id;
        }

        [NotifyParentProperty(true)]
        [Category("Behavior")]
        [DefaultValue("")]
        [Description("Field ID")]
        public string Id
        {
            get
            {
                return id;
            }
            set
            {
                id = value;
            }
        }

        [Category("Behavior")]
        [DefaultValue("")]
        [Description("Field name")]
        [NotifyParentProperty(true)]
        public string Name
        {
            get
            {
                return name;
            }
            set
            {
                name = value;
            }
        }
    }
}
