/*
 * Drives the column settings page over HTTP through Site, whose Html holds the last page fetched
 * or posted. Add opens the page for a new column and posts its settings. Save posts whatever page
 * Html holds, so a Get or an earlier post must open the right page first. Tag, Checked and Text
 * read controls from Html by the end of their id. NewItem fills the list's new item form to see
 * how the column's settings act. The site and column fields carry this state from one step to the
 * next within a test.
 */
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The column settings editors through the served settings page (/_layouts/15/FldEdit.aspx): each
    /// adds a column of its type to the seed's Editors list, opens it again, changes it, and the list
    /// item form then uses the settings.
    /// </summary>
    public class EditorTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so each test has its own Site and page
        /// state.
        /// </summary>
        readonly Site site = new Site();
        /// <summary>
        /// Name of the column this test added last; Add sets it, and NewItem and the id patterns in
        /// the tests build on it.
        /// </summary>
        string column;

        /// <summary>Adds a column of the type with the settings (input id end, value) through the page, which then shows it.</summary>
        void Add(string type, params string[] settings)
        {
            // The type plus six hex characters of a fresh GUID, e.g. "Text3f9a1c", so columns from
            // earlier runs on the same list don't clash.
            column = type + Guid.NewGuid().ToString("N").Substring(0, 6);
            // Type=Weltera{type}Field picks the column type; with no Field parameter the page
            // opens for a new column.
            site.Get("_layouts/15/FldEdit.aspx?List=Editors&Type=Weltera" + type + "Field");
            // The saved page must reopen on the new column, with the list and column name in its
            // heading, before the test reads the settings back from it.
            Assert.Contains("<h1>Editors: " + column + "</h1>", Save(settings));
        }

        /// <summary>Posts the open settings page with the settings changed; the page then opens on the saved column.</summary>
        string Save(params string[] settings)
        {
            var form = new Dictionary<string, string> { { "Save", "OK" } };
            // ColumnName is posted only when the page has that box, so the same Save serves new
            // and reopened columns.
            if (site.Html.Contains("id=\"ColumnName\""))
                form["ColumnName"] = column;
            // Settings come in pairs of an id end and a value, posted under the control's name
            // attribute, since the form posts names, which differ from ids. For example,
            // ("welteraMaxLen", "20") finds the tag whose id ends in welteraMaxLen and posts 20
            // under its name. An odd count runs past the array.
            for (int i = 0; i < settings.Length; i += 2)
                form[Site.Attr(Tag(settings[i]), "name")] = settings[i + 1];
            return site.Post(form);
        }

        string Tag(string idEnd)
        {
            // idEnd goes into the pattern unescaped, and the first whole tag whose id ends with it
            // wins; a miss fails the test with the control's name instead of passing an empty tag
            // on.
            Match m = Regex.Match(site.Html, "<[^>]*id=\"[^\"]*" + idEnd + "\"[^>]*>");
            Assert.True(m.Success, "no control " + idEnd);
            return m.Value;
        }

        /// <summary>Saves a new item of the list through its form with the column's editor (id ending Field_{column}{end}) set to the value.</summary>
        string NewItem(string end, string value)
        {
            // The form is fetched first so Tag can read names from it; the _Save id end picks the
            // form's save button.
            site.Get("Lists/Editors/NewForm.aspx");
            return site.Post(new Dictionary<string, string> { { Site.Attr(Tag("Text_Title"), "name"), "Item" },
                { Site.Attr(Tag("Field_" + column + end), "name"), value }, { Site.Attr(Tag("_Save"), "name"), "Save" } });
        }

        /// <summary>
        /// A control counts as checked when its tag carries a checked attribute.
        /// </summary>
        bool Checked(string idEnd) { return Tag(idEnd).Contains("checked"); }

        /// <summary>
        /// Text reads a textarea's content without leading whitespace and drops \r, so posted
        /// "Red\r\nGreen" reads back as "Red\nGreen".
        /// </summary>
        string Text(string idEnd) { return Regex.Match(site.Html, "id=\"[^\"]*" + idEnd + "\">\\s*([^<]*)</textarea>").Groups[1].Value.Replace("\r", ""); }

        [Fact]
        public void TextEditorSavesRegexErrorTextAndEmptyNullText()
        {
            Add("Text", "welteraMaxLen", "20", "WelteraNullText", "name@example.com", "WelteraRegex", "email", "WelteraErrorText", "Not an e-mail");
            Assert.Equal("20", site.InputValue("welteraMaxLen"));
            Assert.Equal("name@example.com", site.InputValue("WelteraNullText"));
            Assert.Equal("email", site.InputValue("WelteraRegex"));
            Assert.Equal("Not an e-mail", site.InputValue("WelteraErrorText"));

            // Emptying WelteraNullText must store no null text: the item's text box then has no
            // placeholder. The value "abc" fails the new regex and brings back the new error text.
            Save("WelteraRegex", @"^\d+$", "WelteraErrorText", "Digits only", "WelteraNullText", "");
            Assert.Equal(@"^\d+$", site.InputValue("WelteraRegex"));
            Assert.Equal("Digits only", site.InputValue("WelteraErrorText"));
            Assert.Equal("", site.InputValue("WelteraNullText"));
            Assert.Contains("Digits only", NewItem("_AZUxTextBox", "abc"));
            Assert.DoesNotContain("placeholder", Tag("Field_" + column + "_AZUxTextBox"));
        }

        [Fact]
        public void NoteEditorSavesLinesRichTextAndEmptyNullText()
        {
            // NoteType_0 and NoteType_1 are two radio buttons of one group; posting Plain or Rich
            // under the group's name selects one.
            Add("Note", "welteraRowLen", "3", "NoteType_1", "Rich", "WelteraNullText", "Notes");
            Assert.Equal("3", site.InputValue("welteraRowLen"));
            Assert.True(Checked("NoteType_1"));
            Assert.Equal("Notes", site.InputValue("WelteraNullText"));

            Save("welteraRowLen", "9", "NoteType_0", "Plain", "WelteraNullText", "");
            Assert.Equal("9", site.InputValue("welteraRowLen"));
            Assert.True(Checked("NoteType_0"));
            Assert.Equal("", site.InputValue("WelteraNullText"));
            site.Get("Lists/Editors/NewForm.aspx");
            // The saved line count reaches the item form as the memo's rows attribute.
            Assert.Contains("rows=\"9\"", Tag("Field_" + column + "_AZUxMemo"));
            Assert.DoesNotContain("placeholder", Tag("Field_" + column + "_AZUxMemo"));
        }

        [Fact]
        public void BooleanEditorSavesDefaultAndFieldHide()
        {
            // WelteraFieldHide names a column. The item form's ready script then keeps that
            // column's textarea value in navigator.col0 and calls showColumn on it; once the name
            // is cleared, the script ends right after setting the checkbox title.
            Add("Boolean", "BoolDefaultValue", "1", "WelteraFieldHide", "Title");
            Assert.Contains("<option selected=\"selected\" value=\"1\">", site.Html);
            Assert.Equal("Title", site.InputValue("WelteraFieldHide"));
            string script = "Field_" + column + "_AZUxCheckBox').title='" + column + "'; ";
            Assert.Contains(script + "$(document).ready(function() { navigator.col0 = $(\"textarea[title='Title']\").val(); showColumn(\"Title\");", site.Get("Lists/Editors/NewForm.aspx"));
            // The previous Get left the item form open, so the column's settings page is reopened
            // by Field= before Save.
            site.Get("_layouts/15/FldEdit.aspx?List=Editors&Field=" + column);

            Save("BoolDefaultValue", "0", "WelteraFieldHide", "");
            Assert.Contains("<option selected=\"selected\" value=\"0\">", site.Html);
            Assert.Equal("", site.InputValue("WelteraFieldHide"));
            Assert.Contains(script + "</script>", site.Get("Lists/Editors/NewForm.aspx"));
        }

        [Fact]
        public void DateTimeEditorSavesFormatAndDefault()
        {
            // Short dates follow the current culture, so the static default is built the same way
            // the page shows it. DateTimeDefaultValue_2 with the static box gives a fixed date, _1
            // with [today] the current day, and _0 with an empty value no default.
            Add("DateTime", "DateTimeFormat_1", "DateTime", "DateTimeDefaultValue_2", "date", "ASPxDateTimeStatic", new DateTime(2024, 3, 5).ToShortDateString());
            Assert.True(Checked("DateTimeFormat_1"));
            Assert.True(Checked("DateTimeDefaultValue_2"));
            Assert.Equal(new DateTime(2024, 3, 5).ToShortDateString(), site.InputValue("ASPxDateTimeStatic"));

            Save("DateTimeFormat_0", "DateOnly", "DateTimeDefaultValue_1", "[today]");
            Assert.True(Checked("DateTimeFormat_0"));
            Assert.True(Checked("DateTimeDefaultValue_1"));
            Save("DateTimeDefaultValue_0", "");
            Assert.True(Checked("DateTimeDefaultValue_0"));
            // The saved item page links to its EditForm by ID; reopening it shows the date as
            // entered.
            string edit = Regex.Match(NewItem("_AZUxDateEdit", "2024/03/05"), "href=\"(EditForm.aspx\\?ID=\\d+)\"").Groups[1].Value;
            site.Get("Lists/Editors/" + edit);
            Assert.Equal("2024/03/05", site.InputValue("Field_" + column + "_AZUxDateEdit"));
        }

        [Fact]
        public void DoubleEditorSavesRangeDecimalsAndDefault()
        {
            Add("Double", "welteraMin", "1.5", "welteraMax", "10", "ASPxDecimalPlace", "2", "WelteraDefault", "3");
            // 1.5m.ToString() uses the current culture's decimal separator, as the page does.
            Assert.Equal(1.5m.ToString(), site.InputValue("welteraMin"));
            Assert.Equal("10", site.InputValue("welteraMax"));
            Assert.Equal("2", site.InputValue("ASPxDecimalPlace"));
            Assert.Equal("3", site.InputValue("WelteraDefault"));

            Save("welteraMin", "5", "welteraMax", "7");
            Assert.Equal("5", site.InputValue("welteraMin"));
            Assert.Equal("7", site.InputValue("welteraMax"));
            // With two decimal places set, the range message shows the bounds as 5.00 and 7.00,
            // and 8 is refused.
            Assert.Contains("The value of this field must be between 5.00 and 7.00.", NewItem("_AZUxDoubleEdit", "8"));

            // Blank range boxes store no bounds: they reopen blank and the form takes any number.
            site.Get("_layouts/15/FldEdit.aspx?List=Editors&Field=" + column);
            Save("welteraMin", "", "welteraMax", "");
            Assert.Equal("", site.InputValue("welteraMin"));
            Assert.Equal("", site.InputValue("welteraMax"));
            Assert.Contains("<title>DispForm</title>", NewItem("_AZUxDoubleEdit", "3.5"));

            // A column of automatic format reopens with a blank decimal box, and saving keeps it.
            Add("Double", "welteraMin", "1");
            Assert.Equal("", site.InputValue("ASPxDecimalPlace"));
            Save("welteraMax", "5");
            Assert.Equal("", site.InputValue("ASPxDecimalPlace"));
        }

        [Fact]
        public void IntegerEditorSavesRangeAndDefault()
        {
            Add("Integer", "welteraMin", "1", "welteraMax", "10", "WelteraDefault", "4");
            Assert.Equal("1", site.InputValue("welteraMin"));
            Assert.Equal("10", site.InputValue("welteraMax"));
            Assert.Equal("4", site.InputValue("WelteraDefault"));

            Save("welteraMin", "20", "welteraMax", "30");
            Assert.Equal("20", site.InputValue("welteraMin"));
            Assert.Equal("30", site.InputValue("welteraMax"));
            // Integer bounds appear without decimals, so 31 gives "between 20 and 30".
            Assert.Contains("The value of this field must be between 20 and 30.", NewItem("_AZUxSpinEdit", "31"));

            // A maximum below the minimum stores no bounds.
            site.Get("_layouts/15/FldEdit.aspx?List=Editors&Field=" + column);
            // With minimum 30 and maximum 5 no bounds are stored, so both boxes reopen blank and
            // 40 is saved.
            Save("welteraMin", "30", "welteraMax", "5");
            Assert.Equal("", site.InputValue("welteraMin"));
            Assert.Equal("", site.InputValue("welteraMax"));
            Assert.Contains("<title>DispForm</title>", NewItem("_AZUxSpinEdit", "40"));

            // A new item's form opens with the column's default, and saves it.
            site.Get("Lists/Editors/NewForm.aspx");
            // Only the title and Save are posted, so the column's value on the display form comes
            // from its default of 4.
            Assert.Equal("4", site.InputValue("Field_" + column + "_AZUxSpinEdit"));
            Assert.Contains("<nobr>" + column + "</nobr></h3></td><td class=\"ms-formbody\">4</td>",
                site.Post(new Dictionary<string, string> { { Site.Attr(Tag("Text_Title"), "name"), "Item" }, { Site.Attr(Tag("_Save"), "name"), "Save" } }));
        }

        [Fact]
        public void ChoiceEditorSavesChoicesFormatDefaultAndEmptyToolTip()
        {
            // Choices go one per line in the WELTERAMemoData textarea; DisplayChoice_0 is checked
            // though it was never posted.
            Add("Choice", "WELTERAMemoData", "Red\r\nGreen", "WelteraDefault", "Red", "WelteraToolTip", "Pick one");
            Assert.Equal("Red\nGreen", Text("WELTERAMemoData"));
            Assert.True(Checked("DisplayChoice_0"));
            Assert.Equal("Red", site.InputValue("WelteraDefault"));
            Assert.Equal("Pick one", site.InputValue("WelteraToolTip"));

            Save("WELTERAMemoData", "Red\r\nGreen\r\nBlue", "DisplayChoice_1", "RadioButtons", "WelteraToolTip", "");
            Assert.Equal("Red\nGreen\nBlue", Text("WELTERAMemoData"));
            Assert.True(Checked("DisplayChoice_1"));
            Assert.Equal("", site.InputValue("WelteraToolTip"));
            site.Get("Lists/Editors/NewForm.aspx");
            // As radio buttons, choices get ids ending _ctl00_0, _1, _2 in choice order, so Blue
            // is _2, and Red is checked as the column's default.
            Assert.Matches("type=\"radio\"[^>]*id=\"[^\"]*Field_" + column + "_ctl00_2\"[^>]*/><label[^>]*>Blue</label>", site.Html);
            Assert.Matches("id=\"[^\"]*Field_" + column + "_ctl00_0\"[^>]*checked[^>]*/><label[^>]*>Red</label>", site.Html);
        }

        [Fact]
        public void MultiChoiceEditorSavesChoicesAndEmptyDefault()
        {
            Add("MultiChoice", "WELTERAMemoData", "Tea\r\nCoffee", "WelteraDefault", "Tea");
            Assert.Equal("Tea\nCoffee", Text("WELTERAMemoData"));
            Assert.Equal("Tea", site.InputValue("WelteraDefault"));

            Save("WELTERAMemoData", "Tea\r\nCoffee\r\nMilk", "WelteraDefault", "");
            Assert.Equal("Tea\nCoffee\nMilk", Text("WELTERAMemoData"));
            Assert.Equal("", site.InputValue("WelteraDefault"));
            site.Get("Lists/Editors/NewForm.aspx");
            // Multi-choice columns use checkboxes with the same id scheme, so the added Milk is
            // _2.
            Assert.Matches("type=\"checkbox\"[^>]*id=\"[^\"]*Field_" + column + "_ctl00_2\"[^>]*/><label[^>]*>Milk</label>", site.Html);
        }
    }
}
