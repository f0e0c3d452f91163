/*
 * Checks the helpers that turn bracket markup into HTML, and the pager's page arithmetic, by
 * calling them directly instead of through web requests.
 */
using System.Linq;
using NewsPress.Domain.Concrete;
using NewsPress.Infastr;
using Xunit;

namespace NewsPress.Tests
{
    public class RuleTests
    {
        // On Mono, HttpUtility swaps in the web configuration system, which hides App.config from
        // what reads it later: let EF read it before the helpers run.
        public RuleTests()
        {
            new NewsContext().Database.Initialize(false);
        }

        [Fact]
        public void MarkupBecomesSafeHtml()
        {
            // Only the text before [cat] is kept, and angle brackets come out as &lt and &gt
            // without semicolons.
            Assert.Equal("a &ltb&gt", NewsPressHelpers.BeforeCat(null, "a <b>[cat]rest"));
            // Links and images become tags, the & inside the href is encoded, a newline becomes
            // <br/>, and a javascript: link stays as bracket text.
            Assert.Equal("<a href=\"http://x.ru/?a=1&amp;b\">x</a><br/><img width=\"10\" src=\"/i.png\"/> [a href='javascript:alert(1)']y[/a]",
                NewsPressHelpers.PureString(null, "[a href='http://x.ru/?a=1&b']x[/a]\n[img 10 src='/i.png'] [a href='javascript:alert(1)']y[/a]"));
            Assert.Equal("&lti&gt<br/>", NewsPressHelpers.Comment(null, "<i>\n"));
            Assert.Equal("<a href=\"/1\">a</a> <a href=\"/2\">b</a>", NewsPressHelpers.ReplaceA("[a href='/1']a[/a] [a href='/2']b[/a]"));
        }

        [Fact]
        public void PagerKeepsItsLinksInsideThePages()
        {
            // Eleven items at five a page need three pages of 5, 5 and 1 items.
            var pager = new Pager<int> { Collections = Enumerable.Range(1, 11), PageSize = 5, PageIndex = 1 };
            Assert.Equal(3, pager.TotalPages);
            Assert.Equal(new[] { 1, 3 }, new[] { pager.StartPage, pager.EndPage });
            pager.PageIndex = 3;
            // On the last page the window of page links starts at 2 and stops at 3.
            Assert.Equal(new[] { 2, 3 }, new[] { pager.StartPage, pager.EndPage });
            // Enumerating the pager yields only the current page's items.
            Assert.Equal(new[] { 11 }, pager);
        }
    }
}
