/*
 * Maps selected choice values to replacement values defined in an XML mapping document. It also
 * translates text through a localization object, using language id 1033 unless the constructor is
 * given another.
 */
using System;
using System.Linq;
using System.Xml.Linq;

namespace TalleNo
{
    public class WelteraExtensions
    {
        CalsaVio.Core.Localization localization = new CalsaVio.Core.Localization();
        uint lang = 1033;

        public WelteraExtensions(uint lcid)
        {
            lang = lcid;
        }

        public WelteraExtensions()
        {
        }

        public System.Collections.Specialized.StringCollection GetMappedValue(string mapping, System.Collections.Specialized.StringCollection value)
        {
            return GetValueFromMapping(mapping, value);
        }

        /// <summary>
        /// The output keeps the input's order and count. For each value, the first MAPPING element
        /// under the MAPPINGS root whose text matches supplies its Value attribute; otherwise the
        /// value passes through unchanged. For example, "Red" with a mapping whose text is Red and
        /// whose Value is R becomes "R". Empty input gives an empty collection.
        /// </summary>
        private System.Collections.Specialized.StringCollection GetValueFromMapping(string mappingsXml, System.Collections.Specialized.StringCollection fieldMultiValue)
        {
            System.Collections.Specialized.StringCollection returnVals = new System.Collections.Specialized.StringCollection();

            for (int i = 0; i < fieldMultiValue.Count; i++)
            {
                XDocument mappings = XDocument.Parse(mappingsXml);
                var q = from m in mappings.Element("MAPPINGS").Elements("MAPPING")
                        where LocalizedEqual(m.Value, fieldMultiValue[i])
                        select m;

                var mapping = q.FirstOrDefault();

                if (mapping != null)
                {
                    returnVals.Add(mapping.Attribute("Value").Value);
                }
                else
                {
                    returnVals.Add(fieldMultiValue[i]);
                }
            }

            return returnVals;
        }

        public string DoTrans(string text)
        {
            return DoTrans(text, lang);
        }

        public string DoTrans(string text, uint lcid)
        {
            return localization.Trans(text, lcid);
        }

        private bool LocalizedEqual(string mappingValue, string value)
        {
            // Only text that starts with $ after leading spaces is translated, and the untrimmed
            // text is what gets passed in; the final comparison is ordinal and case-sensitive.
            if (mappingValue.TrimStart().StartsWith("$"))
            {
                mappingValue = DoTrans(mappingValue);
            }
            return mappingValue.Equals(value);
        }
    }
}
