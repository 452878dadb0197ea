/*
 * Fills the New, Edit and Display forms of the Columns list over HTTP, with regex helpers over the
 * page in Site.Html. Tag and Name find a column's input by the end of its id and give the name to
 * post it under. NewItem saves a new item and leaves the site on its display form, where Shown
 * reads each column's row. Edit follows that page's EditForm link. Each test checks a column
 * type's round trip: the value as shown, the value in the edit form, and what a second save
 * changes.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The list item forms (New, Edit, Display) of the seed's "Columns" list, one column type a
    /// test, filled in as a user would over HTTP.
    /// </summary>
    public class FormTests
    {
        /// <summary>
        /// List path; the form pages are appended to it.
        /// </summary>
        const string Form = "Lists/Columns/";

        /// <summary>The first input, select or textarea whose tag matches the pattern.</summary>
        static string Tag(Site site, string pattern)
        {
            // pattern is raw regex inside a single tag, and the first match in page order wins, so
            // it must be specific enough.
            Match m = Regex.Match(site.Html, "<(input|select|textarea)[^>]*" + pattern + "[^>]*>");
            Assert.True(m.Success, "no input " + pattern);
            return m.Value;
        }

        /// <summary>The name of the column's editor (its id ending with Field_{column}{end}).</summary>
        static string Name(Site site, string column, string end = "")
        {
            // The column and end together form the id suffix: NewItem passes "Email_AZUxTextBox"
            // as the column with an empty end, which matches Name(site, "Email", "_AZUxTextBox").
            return Site.Attr(Tag(site, "id=\"[^\"]*Field_" + column + end + "\""), "name");
        }

        /// <summary>The column's fill-in text box.</summary>
        static string FillIn(Site site, string column)
        {
            // The fill-in box's title joins the column name and the fill-in text with ": ", e.g.
            // "Color: Specify your own value:".
            return Tag(site, "title=\"" + column + ": Specify your own value:\"[^>]*type=\"text\"");
        }

        /// <summary>What the display form shows in the column's row.</summary>
        static string Shown(Site site, string column)
        {
            // The lazy group stops at the row's first </td>, and the value is HTML-decoded for
            // comparison; a missing row gives "".
            return WebUtility.HtmlDecode(Regex.Match(site.Html, "<nobr>" + column + "</nobr></h3></td><td class=\"ms-formbody\">(.*?)</td>").Groups[1].Value);
        }

        /// <summary>Posts the form with the fields (name, value) set and the Save button; the title is "Item" unless given.</summary>
        static string Save(Site site, params string[] nameValues)
        {
            // The title and Save button are always posted; a later pair with the same name
            // replaces them, which is how the theory posts an empty Title.
            var fields = new Dictionary<string, string> { { Name(site, "Title", "_AZUxTextBox"), "Item" }, { Site.Attr(Tag(site, "value=\"Save\""), "name"), "Save" } };
            for (int i = 0; i < nameValues.Length; i += 2)
                fields[nameValues[i]] = nameValues[i + 1];
            return site.Post(fields);
        }

        /// <summary>A new item saved with the fields; the site is left on its display form.</summary>
        static Site NewItem(params string[] columnValues)
        {
            // A fresh Site per item; the column suffixes are turned into names while the new form
            // is open, and reaching DispForm proves the save was accepted.
            var site = new Site();
            site.Get(Form + "NewForm.aspx");
            var nameValues = new List<string>();
            for (int i = 0; i < columnValues.Length; i += 2)
                nameValues.AddRange(new[] { Name(site, columnValues[i]), columnValues[i + 1] });
            Assert.Contains("<title>DispForm</title>", Save(site, nameValues.ToArray()));
            return site;
        }

        /// <summary>The item shown on the site's display form, opened in its edit form; returns the form's path.</summary>
        static string Edit(Site site)
        {
            // The link's href is relative and HTML-encoded, so it is decoded and joined to the
            // list path; the path is returned so the form can be reopened later.
            string path = Form + WebUtility.HtmlDecode(Site.Attr(Regex.Match(site.Html, "<a[^>]*EditForm[^>]*>").Value, "href"));
            site.Get(path);
            return path;
        }

        [Fact]
        public void TextColumnsSaveShowAndEdit()
        {
            var site = new Site();
            site.Get(Form + "NewForm.aspx");
            Assert.Contains("placeholder=\"Name of the item\"", Tag(site, "Field_Title_AZUxTextBox"));
            site = NewItem("Title_AZUxTextBox", "Text item", "Register_AZUxTextBox", "UB12345678", "Email_AZUxTextBox", "bat@weltera.example");
            Assert.Equal("Text item", Shown(site, "Title"));
            Assert.Equal("UB12345678", Shown(site, "Register"));
            Assert.Equal("bat@weltera.example", Shown(site, "Email"));

            Edit(site);
            Assert.Equal("UB12345678", site.InputValue("Field_Register_AZUxTextBox"));
            Save(site, Name(site, "Email", "_AZUxTextBox"), "saraa@weltera.example");
            Assert.Equal("saraa@weltera.example", Shown(site, "Email"));
            Assert.Equal("UB12345678", Shown(site, "Register"));
        }

        [Theory]
        [InlineData("Title", "_AZUxTextBox", "", "Title is required")]
        [InlineData("Email", "_AZUxTextBox", "abc", "Not an e-mail address")]
        [InlineData("Register", "_AZUxTextBox", "12", "Two letters and eight digits")]
        [InlineData("Price", "_AZUxDoubleEdit", "1500", "The value of this field must be between 0 and 1000.")]
        public void WrongValueComesBackWithItsMessageAndNothingIsSaved(string column, string end, string value, string message)
        {
            Site site = NewItem("Notes_AZUxMemo", "Kept");
            string edit = Edit(site);
            string html = Save(site, Name(site, column, end), value, Name(site, "Notes", "_AZUxMemo"), "Changed");
            Assert.Contains("<title>EditForm</title>", html);
            Assert.Contains(WebUtility.HtmlEncode(message), html);

            site.Get(edit);
            Assert.Contains(">Kept</textarea>", site.Html);
        }

        [Fact]
        public void NoteColumnSavesShowsAndEdits()
        {
            Site site = NewItem("Notes_AZUxMemo", "First line");
            Assert.Equal("First line", Shown(site, "Notes"));
            Edit(site);
            Assert.Contains("placeholder=\"Anything to add\"", Tag(site, "Field_Notes_AZUxMemo"));
            Save(site, Name(site, "Notes", "_AZUxMemo"), "Second line");
            Assert.Equal("Second line", Shown(site, "Notes"));
        }

        [Fact]
        public void YesNoColumnHidesItsFieldHideColumnAndSaves()
        {
            var site = new Site();
            site.Get(Form + "NewForm.aspx");
            // The yes/no column's script hides Notes on load and shows it when the box gets
            // checked.
            Assert.Contains("hideColumn(\"Notes\"); }); function hideColumn(c)", site.Html);
            Assert.Contains("if(s.GetChecked()) {showColumn(\"Notes\"); }", site.Html);

            // Posting the checkbox's own value checks it and posting "" unchecks it; the display
            // form shows True or False.
            string box = site.InputValue("Field_Notify_AZUxCheckBox");
            Assert.Contains("<title>DispForm</title>", Save(site, Name(site, "Notify", "_AZUxCheckBox"), box));
            Assert.Equal("True", Shown(site, "Notify"));
            Edit(site);
            Assert.Contains("checked", Tag(site, "Field_Notify_AZUxCheckBox"));
            // When the edit form opens with the box checked, the ready script keeps the Notes text
            // in navigator.col0 and shows Notes.
            Assert.Contains("navigator.col0 = $(\"textarea[title='Notes']\").val(); showColumn(\"Notes\"); });", site.Html);
            Save(site, Name(site, "Notify", "_AZUxCheckBox"), "");
            Assert.Equal("False", Shown(site, "Notify"));
        }

        [Fact]
        public void DateColumnsShowDateOnlyOrDateAndTime()
        {
            // Due is a date-only column and Meeting a date-and-time one: the display form uses the
            // current culture's "d" and "g" formats, while the edit box keeps the entered
            // yyyy/MM/dd form.
            Site site = NewItem("Due_AZUxDateEdit", "2024/03/15", "Meeting_AZUxDateEdit", "2024/03/15 09:30:00");
            var date = new System.DateTime(2024, 3, 15, 9, 30, 0);
            Assert.Equal(date.Date.ToString("d", CultureInfo.CurrentCulture), Shown(site, "Due"));
            Assert.Equal(date.ToString("g", CultureInfo.CurrentCulture), Shown(site, "Meeting"));

            Edit(site);
            Assert.Equal("2024/03/15", site.InputValue("Field_Due_AZUxDateEdit"));
            Save(site, Name(site, "Meeting", "_AZUxDateEdit"), "2025/01/02 10:00:00");
            Assert.Equal(new System.DateTime(2025, 1, 2, 10, 0, 0).ToString("g", CultureInfo.CurrentCulture), Shown(site, "Meeting"));
        }

        [Fact]
        public void NumberColumnSavesWithinItsRange()
        {
            Site site = NewItem("Price_AZUxDoubleEdit", "12.5");
            Assert.Equal("12.5", Shown(site, "Price"));
            Edit(site);
            Assert.Equal("12.5", site.InputValue("Field_Price_AZUxDoubleEdit"));
            // 1000 is the top of the range, so saving it is accepted.
            Save(site, Name(site, "Price", "_AZUxDoubleEdit"), "1000");
            Assert.Equal("1000", Shown(site, "Price"));
        }

        [Fact]
        public void RequiredNumberColumnsLeftEmptyAreNotSaved()
        {
            var site = new Site();
            site.Get("Lists/Required/NewForm.aspx");
            // The required list reports each empty number column by name.
            string html = site.Post(new Dictionary<string, string> { { site.InputName("Text_Title"), "Item" }, { Site.Attr(Tag(site, "value=\"Save\""), "name"), "Save" } });
            Assert.Contains("Amount is required", html);
            Assert.Contains("Count is required", html);
        }

        [Fact]
        public void IntegerColumnsKeepMaxLengthAndPercentage()
        {
            var site = new Site();
            site.Get(Form + "NewForm.aspx");
            // Quantity's box keeps maxlength 4; Done is a percentage, shown as "50%" but edited as
            // 50.
            Assert.Contains("maxlength=\"4\"", Tag(site, "Field_Quantity_AZUxSpinEdit"));
            site = NewItem("Quantity_AZUxSpinEdit", "42", "Done_AZUxSpinEdit", "50");
            Assert.Equal("42", Shown(site, "Quantity"));
            Assert.Equal("50%", Shown(site, "Done"));

            Edit(site);
            Assert.Equal("50", site.InputValue("Field_Done_AZUxSpinEdit"));
            Save(site, Name(site, "Quantity", "_AZUxSpinEdit"), "43");
            Assert.Equal("43", Shown(site, "Quantity"));
            Assert.Equal("50%", Shown(site, "Done"));
        }

        [Fact]
        public void ChoiceColumnsOfferTheirChoicesAndTakeFillIns()
        {
            var site = new Site();
            site.Get(Form + "NewForm.aspx");
            // The Color dropdown numbers its options from 0 in choice order, Size offers radio
            // buttons, and Source's dropdown lists the site's lists.
            Assert.Matches("<option value=\"0\">Red</option><option value=\"1\">Green</option><option value=\"2\">Blue</option>", site.Html);
            foreach (string size in new[] { "Small", "Medium", "Large" })
                Assert.Matches("type=\"radio\" name=\"[^\"]*Field_Size[^>]*/><label[^>]*>" + size + "</label>", site.Html);
            string source = Regex.Match(site.Html, "<select[^>]*Field_Source_AZUxDropDown.*?</select>", RegexOptions.Singleline).Value;
            foreach (string list in new[] { "Orders", "Countries", "Columns" })
                Assert.Contains(">" + list + "</option>", source);

            // Posting a fill-in radio's own value selects the fill-in, whose text box then carries
            // the value. Color is switched the same way through its FillInButton, and Source takes
            // the option value found for Orders.
            string sizeFillIn = Tag(site, "Field_Size_ctl\\d+\" title=\"Specify your own value:\"");
            Save(site, Name(site, "Color", "_FillInButton"), site.InputValue("Field_Color_FillInButton"),
                Site.Attr(FillIn(site, "Color"), "name"), "Purple",
                Site.Attr(sizeFillIn, "name"), Site.Attr(sizeFillIn, "value"),
                Site.Attr(FillIn(site, "Size"), "name"), "Huge",
                Name(site, "Source", "_AZUxDropDown"), Regex.Match(source, "value=\"(\\d+)\">Orders<").Groups[1].Value);
            Assert.Equal("Purple", Shown(site, "Color"));
            Assert.Equal("Huge", Shown(site, "Size"));
            Assert.Equal("Orders", Shown(site, "Source"));

            Edit(site);
            Assert.Equal("Purple", Site.Attr(FillIn(site, "Color"), "value"));
            Assert.Contains("checked", Tag(site, "Field_Color_FillInButton"));
            // Color goes back to its list by posting DropDownButton's value under FillInButton's
            // name, with option 1 giving Green; Size's first radio, value 0, gives Small.
            Save(site, Name(site, "Color", "_FillInButton"), site.InputValue("Field_Color_DropDownButton"), Name(site, "Color", "_AZUxDropDown"), "1",
                Name(site, "Size", "_ctl\\d+_0"), "0");
            Assert.Equal("Green", Shown(site, "Color"));
            Assert.Equal("Small", Shown(site, "Size"));
        }

        [Fact]
        public void MultiChoiceColumnTakesChoicesAndFillIn()
        {
            var site = new Site();
            site.Get(Form + "NewForm.aspx");
            string other = Tag(site, "Field_Tags_ctl\\d+\" title=\"Specify your own value:\"");
            // Checkbox _2 gives Paid, and the fill-in checkbox adds Rush; the display form joins
            // values with "; ".
            Save(site, Name(site, "Tags", "_ctl\\d+_2"), "2", Site.Attr(other, "name"), Site.Attr(other, "value"),
                Site.Attr(FillIn(site, "Tags"), "name"), "Rush");
            Assert.Equal("Paid; Rush", Shown(site, "Tags"));

            Edit(site);
            Assert.Contains("checked", Tag(site, "Field_Tags_ctl\\d+_2\""));
            Assert.Equal("Rush", Site.Attr(FillIn(site, "Tags"), "value"));
            // Posting 0 under the name of the _2 checkbox gives Urgent in place of Paid, while
            // Rush stays.
            Save(site, Name(site, "Tags", "_ctl\\d+_2"), "0");
            Assert.Equal("Urgent; Rush", Shown(site, "Tags"));
        }
    }
}
