/*
 * A list of Field items whose XML root element is named Fields.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

namespace TalleNo.DataSource
{
    [XmlRoot("Fields")]
    public class FieldsCollection : List<Field>
    {
        public FieldsCollection()
        {
        }
    }
}
