using System;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using TalleNo;
using TalleNo.DataSource;
using Xunit;

namespace Tests
{
    public class TalleNoTests
    {
        /// <summary>
        /// Maps stored value 1 to Red and 2 to Green. The choice field reads it from number to
        /// name, and GetMappedValue reads it from name to number.
        /// </summary>
        private const string Mappings = "<MAPPINGS><MAPPING Value=\"1\">Red</MAPPING><MAPPING Value=\"2\">Green</MAPPING></MAPPINGS>";

        // The fields of a new list in a site collection of its own on the stand-in farm.
        private static SPFieldCollection NewFields()
        {
            // Format N gives 32 hex digits without hyphens, so each call makes a distinct site
            // collection URL.
            SPWeb web = SPFarm.Local.AddSite("http://talleno.test/sites/" + Guid.NewGuid().ToString("N"), Guid.NewGuid(), Guid.NewGuid()).RootWeb;
            // Lists.Add returns the new list's ID, which then indexes the list to reach its field
            // collection.
            return web.Lists[web.Lists.Add("Items", "", SPListTemplateType.GenericList)].Fields;
        }

        // A text field whose stored settings version is the given one.
        private static WelteraTextField TextField(SPFieldCollection fields, string version)
        {
            var field = new WelteraTextField(fields, "WelteraTextField", "Code");
            ((SPField)field).SetCustomProperty("CustomVersionWelteraTextField", version);
            return field;
        }

        // The field's schema attribute, through SharePoint's non-public accessors as the fields reach them.
        private static object Attribute(SPField field, string name, string set = null)
        {
            // Non-public instance methods need these flags; without NonPublic, GetMethod returns
            // null and the Invoke call fails.
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Instance;
            if (set != null)
                return typeof(SPField).GetMethod("SetFieldAttributeValue", flags).Invoke(field, new object[] { name, set });
            // Callers compare the result to null where the field is expected never to have written
            // the attribute.
            return typeof(SPField).GetMethod("GetFieldAttributeValue", flags).Invoke(field, new object[] { name });
        }

        [Theory]
        [InlineData("1.0.0.0", true)]
        [InlineData("1.0.0.1", false)]
        public void TextFieldSettingsAreStoredAndReadBackAsTheVersionSays(string version, bool compatibility)
        {
            SPFieldCollection fields = NewFields();
            string[] names = { "NullText", "Mask", "ErrorText", "Regex" };
            string[] values = { "Your code", "register", "Two letters, eight digits", "email" };

            // Through the setters, compatibility mode puts each setting both in a schema attribute
            // and in a custom property. Otherwise only the custom property is written, and the
            // attribute stays null.
            WelteraTextField written = TextField(fields, version);
            written.NullText = values[0];
            written.Mask = values[1];
            written.ErrorText = values[2];
            written.Regex = values[3];
            for (int i = 0; i < names.Length; i++)
            {
                Assert.Equal(compatibility ? values[i] : null, Attribute(written, names[i]));
                Assert.Equal(values[i], ((SPField)written).GetCustomProperty(names[i]));
            }

            // A field read from the stored form alone: the attribute in compatibility mode, else the custom property.
            WelteraTextField read = TextField(fields, version);
            for (int i = 0; i < names.Length; i++)
            {
                if (compatibility)
                    Attribute(read, names[i], values[i]);
                else
                    ((SPField)read).SetCustomProperty(names[i], values[i]);
            }
            Assert.Equal(values, new[] { read.NullText, read.Mask, read.ErrorText, read.Regex });

            // The integer field follows the same rule under its own version property: MaxLength 4
            // becomes the attribute "4" only in compatibility mode.
            var integer = new WelteraIntegerField(fields, "WelteraIntegerField", "Quantity");
            ((SPField)integer).SetCustomProperty("CustomVersionWelteraIntegerField", version);
            integer.MaxLength = 4;
            Assert.Equal(compatibility ? "4" : null, Attribute(integer, "MaxLength"));
        }

        [Fact]
        public void SettingsNeverSetReadAsEmptyOutsideCompatibilityMode()
        {
            SPFieldCollection fields = NewFields();
            // The Boolean field keeps its settings version under the choice field's name.
            Func<SPField, SPField> current = f => { foreach (string t in new[] { f.GetType().Name, "WelteraChoiceField" }) f.SetCustomProperty("CustomVersion" + t, "1.0.0.1"); return f; };
            var text = (WelteraTextField)current(TextField(fields, "1.0.0.1"));
            var choice = (WelteraChoiceField)current(new WelteraChoiceField(fields, "WelteraChoiceField", "Colour"));
            Assert.All(new Func<string>[] { () => text.NullText, () => text.Mask, () => text.ErrorText, () => text.Regex, () => choice.ToolTip, () => choice.ImportChoices,
                () => ((WelteraNoteField)current(new WelteraNoteField(fields, "WelteraNoteField", "Notes"))).NullText,
                () => ((WelteraBooleanField)current(new WelteraBooleanField(fields, "WelteraBooleanField", "Notify"))).FieldHide,
                () => ((WelteraDateTimeField)current(new WelteraDateTimeField(fields, "WelteraDateTimeField", "Due"))).NullText,
                () => ((WelteraDoubleField)current(new WelteraDoubleField(fields, "WelteraDoubleField", "Price"))).NullText,
                () => ((WelteraIntegerField)current(new WelteraIntegerField(fields, "WelteraIntegerField", "Quantity"))).NullText,
                () => ((WelteraMultiChoiceField)current(new WelteraMultiChoiceField(fields, "WelteraMultiChoiceField", "Tags"))).ToolTip }, read => Assert.Equal("", read()));
        }

        [Fact]
        public void ChoiceFieldMemoDataAndMappedNumbers()
        {
            var field = new WelteraChoiceField(NewFields(), "WelteraChoiceField", "Colour");
            // CRLF and LF both end lines, blank and whitespace-only lines are dropped, and padding
            // is trimmed, so "  Green " becomes Green and three choices remain.
            field.MemoData = "Red\r\n\r\n  Green \n \nBlue\n";
            Assert.Equal(new[] { "Red", "Green", "Blue" }, field.Choices.Cast<string>());

            // With no mappings, a stored number passes through unchanged. Once Mappings is set, 2
            // reads as Green, while a value not in the mappings, such as Blue, still passes
            // through.
            Assert.Equal("2", field.GetFieldValue("2"));
            field.Mappings = Mappings;
            Assert.Equal("Green", field.GetFieldValue("2"));
            Assert.Equal("Blue", field.GetFieldValue("Blue"));

            // Assigning allChoices directly replaces what Choices returns.
            field.allChoices = new[] { "Small", "Large" };
            Assert.Equal(new[] { "Small", "Large" }, field.Choices.Cast<string>());
        }

        [Fact]
        public void GetMappedValueMapsListedValuesAndPassesTheRest()
        {
            var values = new StringCollection();
            values.AddRange(new[] { "Green", "Purple", "Red" });
            // Listed names turn into their numbers, Green to 2 and Red to 1, and the unlisted
            // Purple is kept as it is, all in the original order.
            StringCollection mapped = new WelteraExtensions().GetMappedValue(Mappings, values);
            Assert.Equal(new[] { "2", "Purple", "1" }, mapped.Cast<string>());
        }

        [Fact]
        public void LookupFieldReadsAMissingSettingAsEmptyAndStoresTheKeyFlagAsItsAttribute()
        {
            var field = new LookupPlusField(NewFields(), "LookupPlusField", "Country");
            // The key flag is written as a schema attribute in Boolean.ToString form, giving
            // "True".
            field.ShowPKey = true;
            Assert.Equal("True", Attribute(field, "ShowPKey"));
            ((SPField)field).SetCustomProperty("CustomVersionLookupPlusField", "1.0.0.1");
            Assert.Equal("", field.QueryFilterAsString);
        }

        [Fact]
        public void DataSourcePageHoldsMaximumRowsAtMost()
        {
            SPFieldCollection fields = NewFields();
            SPList list = fields.Web.Lists["Items"];
            for (int i = 0; i < 4; i++)
                list.Items.Add().Update();
            var source = new WelteraDataSource { InitialisationMode = InitialisationMode.UseExplicitServerUrl, WebSiteUrl = fields.Web.Url, ListId = list.ID.ToString() };
            System.Collections.IEnumerable rows = null;
            ((System.Web.UI.IDataSource)source).GetView("").Select(new System.Web.UI.DataSourceSelectArguments(1, 2), data => rows = data);
            // The arguments (1, 2) mean start at row index 1 and take at most two rows. The first
            // item is skipped, and the next two, IDs 2 and 3 of the four added, are returned.
            Assert.Equal(new[] { 2, 3 }, rows.Cast<DataRowView>().Select(r => (int)r["ID"]));
        }

        private static WhereParameter Rule(Relation relation, string field, OperatorType op, string value)
        {
            // A Value rule compares the field with the literal held in Value.
            return new WhereParameter { ParameterType = ParameterType.Value, Relation = relation, FieldName = field, OperatorType = op, Value = value };
        }

        private static string Caml(WhereParameterCollection rules)
        {
            var sb = new StringBuilder();
            rules.ToCAMLCode(sb);
            // Whitespace between tags is removed so the CAML compares as one line whatever its
            // indentation.
            return Regex.Replace(sb.ToString(), @">\s+<", "><").Trim();
        }

        private static string Filter(WhereParameterCollection rules)
        {
            var sb = new StringBuilder();
            rules.ToDataSourceFilter(sb);
            return sb.ToString();
        }

        [Fact]
        public void ThreeWhereRulesNestAsCamlAndJoinAsDataViewFilter()
        {
            // The second rule's AND joins it to the first, and the third rule's OR joins it to
            // that pair, so the CAML nests from left to right.
            var rules = new WhereParameterCollection
            {
                Rule(Relation.AND, "Title", OperatorType.Equal, "O'Neil"),
                Rule(Relation.AND, "Amount", OperatorType.MoreThan, "5"),
                Rule(Relation.OR, "Code", OperatorType.StartWith, "MN"),
            };

            XElement caml = XElement.Parse(Caml(rules));
            Assert.Equal("<Or><And><Eq><FieldRef Name=\"Title\" /><Value>O'Neil</Value></Eq><Gt><FieldRef Name=\"Amount\" /><Value>5</Value></Gt></And>"
                + "<BeginsWith><FieldRef Name=\"Code\" /><Value>MN</Value></BeginsWith></Or>", caml.ToString(SaveOptions.DisableFormatting));

            string filter = Filter(rules);
            // The filter doubles the apostrophe in O'Neil, as DataView string literals require,
            // while CAML keeps it as plain XML text.
            Assert.Equal("Title = 'O''Neil'  AND Amount > '5'  OR Code  LIKE 'MN%' ", filter);
            var table = new DataTable();
            table.Columns.Add("Title");
            table.Columns.Add("Amount", typeof(int));
            table.Columns.Add("Code");
            table.Rows.Add("O'Neil", 10, "FR");
            table.Rows.Add("O'Neil", 3, "FR");
            table.Rows.Add("Smith", 1, "MN1");
            var view = new DataView(table) { RowFilter = filter };
            // DataView ranks AND above OR and reads the filter as (Title and Amount) or Code, the
            // same grouping as the CAML. Amount 10 passes the first pair, Amount 3 fails Amount >
            // 5, and Smith's MN1 passes the LIKE, leaving 10 and 1.
            Assert.Equal(new[] { 10, 1 }, view.Cast<DataRowView>().Select(r => (int)r["Amount"]));
        }

        [Fact]
        public void EachOperatorGivesItsCamlElementAndFilter()
        {
            // Each tuple pairs an operator with its CAML element name and its exact filter text,
            // spacing included.
            var expected = new[]
            {
                Tuple.Create(OperatorType.Equal, "Eq", "F = 'v' "),
                Tuple.Create(OperatorType.NotEqual, "Neq", "F <> 'v' "),
                Tuple.Create(OperatorType.LessThan, "Lt", "F < 'v' "),
                Tuple.Create(OperatorType.MoreThan, "Gt", "F > 'v' "),
                Tuple.Create(OperatorType.LessThanEqual, "Leq", "F <= 'v' "),
                Tuple.Create(OperatorType.MoreThanEqual, "Geq", "F >= 'v' "),
                Tuple.Create(OperatorType.StartWith, "BeginsWith", "F  LIKE 'v%' "),
                Tuple.Create(OperatorType.Contains, "Contains", "F LIKE '%v%'"),
            };
            foreach (var e in expected)
            {
                var rules = new WhereParameterCollection { Rule(Relation.AND, "F", e.Item1, "v") };
                Assert.Equal("<" + e.Item2 + "><FieldRef Name=\"F\" /><Value>v</Value></" + e.Item2 + ">", Caml(rules));
                Assert.Equal(e.Item3, Filter(rules));
            }
        }
    }
}
