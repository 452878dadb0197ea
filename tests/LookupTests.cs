/*
 * Drives the served example site through a Site client: each test GETs a page, reads control names
 * and table cells out of the HTML with regular expressions, and posts the form back with chosen
 * values. Grid and Cells find a lookup column's grid by the field name inside its generated
 * control name or id. Save adds the save button to a post. Products and PostBack read and drive
 * the data source page's grid. xUnit builds a new instance for each fact, so cookies and the
 * current page are never shared between tests.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The LookupPlus columns of the seeded Addresses list in its served item forms (their rendering
    /// template LookupPlusFieldControl), and the WelteraDataSource page over the Products list.
    /// </summary>
    public class LookupTests
    {
        readonly Site site = new Site();

        /// <summary>The name of a column's lookup grid, or of its row inputs ("$F" focus, "$S" selection).</summary>
        string Grid(string field, string inputs = "")
        {
            // Takes the first name that contains Field_<field>$ and ends in AZUxGridLookup$GV,
            // then appends inputs; with "Country" and "$F" that gives the focus input's name. If
            // nothing matches, Groups[1].Value is empty and only inputs is returned.
            return Regex.Match(site.Html, "name=\"([^\"]*Field_" + field + "\\$[^\"]*AZUxGridLookup\\$GV)\"").Groups[1].Value + inputs;
        }

        /// <summary>The texts of the cells in a column's lookup grid.</summary>
        string[] Cells(string field)
        {
            // Non-greedy up to the first </table> after the grid's id, with Singleline so that .
            // crosses lines; only cells holding plain text are captured, row by row in document
            // order.
            string grid = Regex.Match(site.Html, "Field_" + field + "_ctl00_AZUxGridLookup_GV\".*?</table>", RegexOptions.Singleline).Value;
            return Regex.Matches(grid, "<td>([^<]*)</td>").Cast<Match>().Select(m => m.Groups[1].Value).ToArray();
        }

        string Save(Dictionary<string, string> fields, params KeyValuePair<string, string>[] more)
        {
            // Site.Post leaves submit inputs out of the form, so the save button's name is added
            // by hand; this also changes the caller's dictionary.
            fields[site.InputName("_Save")] = "Save";
            return site.Post(fields, more);
        }

        [Fact]
        public void LookupShowsTheTargetListsRows()
        {
            site.Get("Lists/Addresses/NewForm.aspx");
            Assert.Equal(new[] { "Mongolia", "Japan", "France" }, Cells("Country"));
            // CountryCode shows three cells per row, so three rows give nine cells.
            Assert.Equal(new[] { "MN", "1", "Mongolia", "JP", "2", "Japan", "FR", "3", "France" }, Cells("CountryCode"));
        }

        [Fact]
        public void ChosenRowIsSavedAndDisplayShowsItsValue()
        {
            site.Get("Lists/Addresses/NewForm.aspx");
            // The CountryCode grid shows 2 as Japan's ID, so posting "2" as the focus value
            // chooses Japan; the response is the display page.
            string html = Save(new Dictionary<string, string> { [Grid("Country", "$F")] = "2" });
            // Newlines are replaced so that the non-greedy .*? can run from the label to its cell.
            Assert.Matches("Country.*?<td class=\"ms-formbody\">\\s*Japan\\s*</td>", html.Replace("\n", " "));
            // Follows the first EditForm link, with its item ID, to reopen the saved item; the
            // chosen row's input must come back checked.
            site.Get("Lists/Addresses/" + Regex.Match(html, "href=\"(EditForm.aspx\\?ID=\\d+)\"").Groups[1].Value);
            Assert.Contains("value=\"2\" checked=\"checked\"", site.Html);
        }

        [Fact]
        public void MultipleLookupSavesSeveralRows()
        {
            site.Get("Lists/Addresses/NewForm.aspx");
            string selected = Grid("Visited", "$S");
            // A dictionary holds a name only once, so the second selected value, 3, goes in the
            // extra pair; selecting 1 and 3 saves Mongolia and France, joined by "; ".
            string html = Save(new Dictionary<string, string> { [Grid("Country", "$F")] = "1", [selected] = "1" }, new KeyValuePair<string, string>(selected, "3"));
            Assert.Matches("Visited.*?<td class=\"ms-formbody\">\\s*Mongolia; France\\s*</td>", html.Replace("\n", " "));
        }

        [Fact]
        public void CascadeCallbackLimitsTheChildToTheParentsRows()
        {
            site.Get("Lists/Addresses/NewForm.aspx");
            Assert.Equal(5, Cells("City").Length);
            // "bind:Country,2" binds the child grid to country ID 2, which leaves its two cities
            // while the parent grid keeps its three rows.
            site.Post(new Dictionary<string, string> { ["__EVENTTARGET"] = Grid("City"), ["__EVENTARGUMENT"] = "bind:Country,2" });
            Assert.Equal(new[] { "Tokyo", "Osaka" }, Cells("City"));
            Assert.Equal(3, Cells("Country").Length);
        }

        [Fact]
        public void AddNewLinkOpensTheTargetListsNewForm()
        {
            site.Get("Lists/Addresses/NewForm.aspx");
            // The URL is read from the script after the City column's hyperlink, stopping at a
            // quote or question mark, so any query string is dropped.
            string link = Regex.Match(site.Html, "Field_City_ctl00_AZUxHyperLink\".*?url = '([^'?]*)", RegexOptions.Singleline).Groups[1].Value;
            Assert.EndsWith("/Lists/Cities/NewForm.aspx", link);
            site.Get(link);
            Assert.Contains("<h1>Cities</h1>", site.Html);
        }

        [Fact]
        public void RequiredLookupLeftEmptyComesBackWithItsMessage()
        {
            site.Get("Lists/Addresses/NewForm.aspx");
            // Only the title is filled, so the required lookup stays empty; the message plus a
            // save control still present shows the form came back instead of the saved item.
            string html = Save(new Dictionary<string, string> { [site.InputName("Text_Title")] = "Nowhere" });
            Assert.Contains("You must specify a value for this required field.", html);
            Assert.Contains("_Save", html);
        }

        /// <summary>The data source page's rows as "Title Price", in order.</summary>
        string[] Products()
        {
            // Matches rows of four cells whose first cell is a number and keeps the second and
            // fourth, e.g. <td>7</td><td>Pear</td><td>…</td><td>3</td> gives "Pear 3".
            return Regex.Matches(site.Html, "<td>\\d+</td><td>([^<]*)</td><td>[^<]*</td><td>([^<]*)</td>").Cast<Match>()
                .Select(m => m.Groups[1].Value + " " + m.Groups[2].Value).ToArray();
        }

        string PostBack(string argument, Dictionary<string, string> fields = null)
        {
            // A caller's dictionary is changed in place; the target "Grid" with arguments such as
            // "Page$2", "Sort$Price", "Edit$1" or "Delete$0" sends a grid command.
            fields = fields ?? new Dictionary<string, string>();
            fields["__EVENTTARGET"] = "Grid";
            fields["__EVENTARGUMENT"] = argument;
            return site.Post(fields);
        }

        [Fact]
        public void DataSourceListsByEachParameterKindSortedAndPaged()
        {
            // Value: Price below 1000 (no Durian); QueryString: the category; sorted by Title; three a page.
            site.Get("_layouts/15/DataSource.aspx?category=Vegetable");
            Assert.Equal(new[] { "Bean 1", "Leek 2" }, Products());
            site.Get("_layouts/15/DataSource.aspx?category=Fruit");
            // Fruit rows are ordered by Title, three to a page, so page 1 is Apple, Kiwi and Pear,
            // and page 2 starts with Plum.
            Assert.Equal(new[] { "Apple 2", "Kiwi 5", "Pear 3" }, Products().Take(3));
            PostBack("Page$2");
            Assert.Equal("Plum 4", Products().First());
            // A fresh GET starts again from the first page, before the sort is posted.
            site.Get("_layouts/15/DataSource.aspx?category=Fruit");
            PostBack("Sort$Price");
            // Sorting by Price gives prices 2, 3 and 4 on page 1 and leaves Kiwi 5 on page 2, so
            // sorting happens before paging.
            Assert.Equal(new[] { "Apple 2", "Pear 3", "Plum 4" }, Products());
            PostBack("Page$2");
            Assert.Equal(new[] { "Kiwi 5" }, Products());
            // Control: the title box.
            site.Post(new Dictionary<string, string> { ["TitleStart"] = "K", ["Search"] = "Search" });
            // Only Kiwi among the Fruit rows starts with "K".
            Assert.Equal(new[] { "Kiwi 5" }, Products());
        }

        [Fact]
        public void DataSourceUpdatesDeletesAndInsertsARow()
        {
            site.Get("_layouts/15/DataSource.aspx?category=Herb");
            // Row index 1 is Mint, whose price is 2, which is what the next regex looks for.
            PostBack("Edit$1");
            string price = Regex.Match(site.Html, "value=\"2\" name=\"([^\"]*)\" title=\"Price\"").Groups[1].Value;
            // Update is a link that posts back through __doPostBack, so its target is read from
            // the HTML-escaped script just before the link text.
            string update = Regex.Match(site.Html, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\">Update").Groups[1].Value;
            site.Post(new Dictionary<string, string> { ["__EVENTTARGET"] = update, ["__EVENTARGUMENT"] = "", [price] = "7" });
            Assert.Equal(new[] { "Basil 1", "Mint 7" }, Products());
            // Delete$0 removes the first row, Basil.
            PostBack("Delete$0");
            Assert.Equal(new[] { "Mint 7" }, Products());
            string insert = Regex.Match(site.Html, "__doPostBack\\(&#39;([^&]*)&#39;,&#39;&#39;\\)\">Insert").Groups[1].Value;
            site.Post(new Dictionary<string, string> { ["__EVENTTARGET"] = insert, ["__EVENTARGUMENT"] = "",
                [NewProduct("Title")] = "Sage", [NewProduct("Category")] = "Herb", [NewProduct("Price")] = "3" });
            Assert.Equal(new[] { "Mint 7", "Sage 3" }, Products());
        }

        /// <summary>The name of the data source page's insert form input for a field.</summary>
        string NewProduct(string field)
        {
            // Finds the insert form's input for the field by its title attribute and returns its
            // NewProduct-prefixed name, or an empty string if none matches.
            return Regex.Match(site.Html, "name=\"(NewProduct[^\"]*)\" title=\"" + field + "\"").Groups[1].Value;
        }
    }
}
