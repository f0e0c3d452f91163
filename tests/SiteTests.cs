/*
 * Drives the running site end to end through Browser sessions that post forms and expose the
 * redirect Location and status code, covering news lists, comments, accounts, roles and
 * permissions. Each test makes its own categories and users with RepositoryTests.Unique, so tests
 * can share one database without seeing each other's data. The helpers add news as a writer does,
 * scrape titles and ids out of the returned HTML with regular expressions, and read rows back
 * through a fresh NewsContext.
 */
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using NewsPress.Domain.Concrete;
using NewsPress.Domain.Entity;
using Xunit;

namespace NewsPress.Tests
{
    public class SiteTests
    {
        /// <summary>
        /// Returns where the site redirected: '/Category' when the category name is unknown, '/'
        /// when the news went straight in.
        /// </summary>
        static string AddNews(Browser writer, string title, string category, bool visible = true, string text = "текст")
        {
            writer.Post("News/AddNews", "Title", title, "RuCategory", category, "NewsText", text, "Visible", visible.ToString());
            return writer.Location;
        }

        // A new category, made as a writer makes it, with the given news in it, oldest first; returns its name.
        static string Category(Browser writer, params string[] titles)
        {
            var name = RepositoryTests.Unique("c");
            // A name the site has never seen sends the first post to the category form; only after
            // AddCategory do further posts under that name redirect to the front page.
            Assert.Equal("/Category", AddNews(writer, titles[0], name));
            writer.Post("Category/AddCategory", "RuCategory", name, "EnCategory", name);
            foreach (var title in titles.Skip(1))
                Assert.Equal("/", AddNews(writer, title, name));
            return name;
        }

        static IEnumerable<string> Titles(string page)
        {
            // Takes the link texts of news item links in page order, so the result lists titles as
            // they are shown.
            return Regex.Matches(page, "/News/News/\\d+\">([^<]*)<").Cast<Match>().Select(m => m.Groups[1].Value);
        }

        static string Id(Browser writer, string title)
        {
            // Looks the id up on the writer's own list, which includes drafts; the title goes into
            // the pattern unescaped, so callers pass plain words.
            return Regex.Match(writer.Get("News/MyNews"), "/News/News/(\\d+)\">" + title + "<").Groups[1].Value;
        }

        static News Stored(string id)
        {
            // A new context on each call reads the current row rather than a cached entity, and
            // Find yields null once the news is deleted.
            return new NewsContext().News.Find(int.Parse(id));
        }

        [Fact]
        public void FrontPageListsVisibleNewsNewestFirstFiveAPage()
        {
            var admin = Browser.Logon("admin", "admin");
            var category = Category(admin, "n1", "n2", "n3", "n4", "n5", "n6");
            AddNews(admin, "hidden", category, false);
            var reader = new Browser();
            var front = reader.Get("");
            Assert.Equal("n6", Titles(front).First());
            // Eight simultaneous anonymous requests must each return exactly the same front page
            // as the first one.
            Assert.All(Enumerable.Range(0, 8).AsParallel().WithDegreeOfParallelism(8).Select(i => new Browser().Get("")), p => Assert.Equal(front, p));
            Assert.Contains("?category=" + category + "\"", front);
            var page = reader.Get("News/Index?category=" + category);
            // At five a page the six visible news split into n6 to n2 here and n1 on page 2, and
            // the hidden one is on neither page.
            Assert.Equal(new[] { "n6", "n5", "n4", "n3", "n2" }, Titles(page));
            Assert.Contains("category=" + category + "&amp;page=2", page);
            Assert.Equal(new[] { "n1" }, Titles(reader.Get("News/Index?category=" + category + "&page=2")));
            reader.Get("News/Index?category=" + RepositoryTests.Unique("none"));
            // An unknown category name gives 404 rather than an empty list.
            Assert.Equal(HttpStatusCode.NotFound, reader.Status);
        }

        [Fact]
        public void ItemShowsFormattedTextAndUsersComment()
        {
            var admin = Browser.Logon("admin", "admin");
            AddNews(admin, "item", Category(admin, "other"), true, "до[cat] [a href='http://x.ru']ссылка[/a]\n[img 5 src='/i.png']");
            var id = Id(admin, "item");
            string name;
            var user = Browser.Register(out name);
            user.Post("News/News/" + id, "News.NewsId", id, "returnUrl", "/News/News/" + id, "NewCommentText", "мой <b>");
            // A blank comment with an off-site returnUrl still redirects to '/', and so does one
            // with no returnUrl at all.
            user.Post("News/News/" + id, "News.NewsId", id, "returnUrl", "http://example.com/", "NewCommentText", " ");
            Assert.Equal("/", user.Location);
            user.Post("News/News/" + id, "News.NewsId", id, "NewCommentText", " ");
            Assert.Equal("/", user.Location);
            var page = new Browser().Get("News/News/" + id);
            // On the item page [cat] is dropped and the whole text is rendered, with its link,
            // line break and image.
            Assert.Contains("до <a href=\"http://x.ru\">ссылка</a><br/><img width=\"5\" src=\"/i.png\"/>", page);
            Assert.Contains("<b>" + name + "</b>", page);
            Assert.Contains("мой &ltb&gt", page);
            // Only the non-blank comment is stored, so exactly one comment block appears.
            Assert.Single(Regex.Matches(page, "class=\"comment\"").Cast<Match>());
        }

        [Fact]
        public void RegisteredUserIsSignedInAsUser()
        {
            string name;
            var user = Browser.Register(out name);
            // The signed-in user's name is echoed in a hidden field of their own profile form.
            Assert.Contains("type=\"hidden\" value=\"" + name + "\"", user.Get("Account/UserProfile"));
            Assert.Equal(new[] { "User" }, new AccountRepository(new NewsContext()).GetRolesForUser(name));
            var other = new Browser();
            // A second browser registering the same name gets the duplicate-login message instead
            // of an account.
            Assert.Contains("Пользователь с логином " + name + " уже существует.", other.Post("Account/Registration", "Username", name, "Password", "a", "RePassword", "a"));
            Assert.Contains("Пароли не совпадают", other.Post("Account/Registration", "Username", RepositoryTests.Unique("u"), "Password", "a", "RePassword", "b"));
        }

        [Fact]
        public void UserLogsOnAndOff()
        {
            string name;
            Browser.Register(out name);
            var browser = new Browser();
            Assert.Contains("Не верный логин или пароль", browser.Post("Account/Logon", "Username", name, "Password", "bad"));
            // The encoded returnUrl is decoded and followed after a good logon; 'pw' is the
            // password these tests use after Browser.Register.
            browser.Post("Account/Logon?returnUrl=%2FNews%2FMyNews", "Username", name, "Password", "pw");
            Assert.Equal("/News/MyNews", browser.Location);
            Assert.Contains(">Выйти<", browser.Get(""));
            browser.Get("Account/Logout");
            Assert.Contains(">Вход<", browser.Get(""));
        }

        [Fact]
        public void BlockedUserIsSignedOutAndCannotLogOn()
        {
            string name;
            var user = Browser.Register(out name);
            // Adding the Block role from the admin session reaches the user's existing session,
            // not only later logons.
            Browser.Logon("admin", "admin").Post("Admin/AddUserToRole", "username", name, "roles", "Block");
            user.Get("");
            // The logon link is checked on the second request after blocking, not the first.
            Assert.Contains(">Вход<", user.Get(""));
            Assert.Contains("Не верный логин или пароль", user.Post("Account/Logon", "Username", name, "Password", "pw"));
        }

        [Fact]
        public void ProfileIsSavedAndPasswordChanged()
        {
            string name;
            var user = Browser.Register(out name);
            Assert.Contains("Неверный пароль", user.Post("Account/UserProfile", "Username", name, "OldPassword", "bad", "NewPassword", "new", "ReNewPassword", "new"));
            user.Post("Account/UserProfile", "Username", name, "FirstName", "Иван", "LastName", "Петров", "BirthDay", "1990-01-02",
                "OldPassword", "pw", "NewPassword", "new", "ReNewPassword", "new");
            // The saved names are shown to an anonymous visitor on the public profile, and the
            // next line proves the new password works.
            Assert.Contains("Иван Петров", new Browser().Get("Account/UserProfile?username=" + name));
            Browser.Logon(name, "new");
            var visitor = new Browser();
            visitor.Get("Account/UserProfile?username=" + RepositoryTests.Unique("none"));
            // A profile for an unknown username redirects to the front page.
            Assert.Equal("/", visitor.Location);
        }

        [Fact]
        public void WriterAddsNewsUnderNewAndExistingCategory()
        {
            var admin = Browser.Logon("admin", "admin");
            var category = Category(admin, "first");
            // Searching with the upper-cased name still finds the category, and each result
            // carries a Link to its filtered front page.
            var json = admin.Post("Category/CategoryList", "query", category.ToUpper());
            Assert.Contains("\"Link\":\"/?category=" + category + "\"", json);
            Assert.Contains("\"Link\":", admin.Post("Category/CategoryList"));
            // News can also name its category by the id taken from the JSON instead of by name.
            admin.Post("News/AddNews", "Title", "second", "CategoryId", Regex.Match(json, "\"CategoryId\":(\\d+)").Groups[1].Value, "NewsText", "t", "Visible", "true");
            Assert.Equal(new[] { "second", "first" }, Titles(new Browser().Get("News/Index?category=" + category)));
            Assert.Contains("\"" + category + "\"", admin.Post("Category/GetCatArray"));
            var empty = RepositoryTests.Unique("e");
            admin.Post("Category/AddCategory", "RuCategory", empty, "EnCategory", "");
            new Browser().Post("Category/AddCategory", "RuCategory", empty, "EnCategory", empty);
            // Neither the admin's post with an empty English name nor the anonymous post adds the
            // category.
            Assert.DoesNotContain(empty, admin.Post("Category/GetCatArray"));
        }

        [Fact]
        public void MyNewsShowsOwnNewsWithOrWithoutDrafts()
        {
            string name;
            // The second argument gives the account the Writer role, which lets it add news and
            // categories.
            var writer = Browser.Register(out name, "Writer");
            var category = Category(writer, "visible");
            AddNews(writer, "draft", category, false);
            // MyNews lists drafts too, newest first; draft=false hides them, while a category
            // filter keeps them.
            Assert.Equal(new[] { "draft", "visible" }, Titles(writer.Get("News/MyNews")));
            Assert.Equal(new[] { "visible" }, Titles(writer.Get("News/MyNews?draft=false")));
            Assert.Equal(new[] { "draft", "visible" }, Titles(writer.Get("News/MyNews?category=" + category)));
            var reader = new Browser();
            reader.Get("News/News/" + Id(writer, "draft"));
            // An anonymous reader opening a draft is sent to the front page.
            Assert.Equal("/", reader.Location);
        }

        [Fact]
        public void WriterEditsAndDeletesOwnNews()
        {
            var admin = Browser.Logon("admin", "admin");
            var category = Category(admin, "old");
            var id = Id(admin, "old");
            // The creation date is read before editing, to check that the edit keeps it.
            var date = Stored(id).NewsDate;
            // The news gets a comment first, so the later delete covers news that has comments.
            admin.Post("News/News/" + id, "News.NewsId", id, "returnUrl", "/", "NewCommentText", "комментарий");
            admin.Post("News/Edit", "NewsId", id, "Title", "new", "NewsText", "правка", "Visible", "false");
            Assert.Equal("/News/News/" + id, admin.Location);
            Assert.Contains("правка", admin.Get("News/News/" + id));
            // Visible=false in the edit hides the news from the category listing.
            Assert.Empty(Titles(new Browser().Get("News/Index?category=" + category)));
            Assert.Equal(date, Stored(id).NewsDate);
            Assert.Contains("«new»", admin.Get("News/ConfirmDelete/" + id));
            admin.Post("News/Delete", "NewsId", id);
            Assert.Null(Stored(id));
        }

        [Fact]
        public void OthersCannotTouchAWritersNews()
        {
            var admin = Browser.Logon("admin", "admin");
            Category(admin, "mine");
            var id = Id(admin, "mine");
            string name;
            var writer = Browser.Register(out name, "Writer");
            writer.Get("News/Edit/" + id);
            // Another writer asking for the edit form gets 403.
            Assert.Equal(HttpStatusCode.Forbidden, writer.Status);
            Assert.Contains("недостаточно прав", writer.Post("News/Edit", "NewsId", id, "Title", "x", "NewsText", "x", "Visible", "true"));
            writer.Post("News/Delete", "NewsId", id);
            // A delete by someone else just redirects back to the item, and the stored title shows
            // that neither the edit nor the delete took effect.
            Assert.Equal("/News/News/" + id, writer.Location);
            Assert.Equal("mine", Stored(id).Title);
            var user = Browser.Register(out name);
            foreach (var page in new[] { "News/AddNews", "Admin/Users" })
            {
                user.Get(page);
                // A plain User is sent to the logon page for both the writers' form and the admin
                // list.
                Assert.StartsWith("/Account/Logon", user.Location);
            }
        }

        [Fact]
        public void AdminListsUsersAndChangesTheirRoles()
        {
            var accounts = new AccountRepository(new NewsContext());
            for (int i = 0; i < 5; i++)
                accounts.SaveUsers(new User { Username = RepositoryTests.Unique("a"), Password = "p" });
            string name;
            Browser.Register(out name);
            var admin = Browser.Logon("admin", "admin");
            var users = admin.Get("Admin/Users");
            // The first page holds exactly five user links, followed by a link to page 2.
            Assert.Equal(5, Regex.Matches(users, "/Admin/UserDetail/\\d+").Count);
            Assert.Contains("/Admin/Users?page=2", users);
            var detail = "Admin/UserDetail/" + accounts.GetUserByName(name).UserId;
            Assert.Contains("<h2>" + name + "</h2>", admin.Get(detail));
            admin.Post("Admin/AddUserToRole", "username", name, "roles", "Writer");
            // The detail page offers removeRole('Writer') only while the user has that role.
            Assert.Contains("removeRole('Writer')", admin.Get(detail));
            admin.Post("Admin/RemoveUserFromRole", "username", name, "rolename", "Writer");
            Assert.DoesNotContain("removeRole('Writer')", admin.Get(detail));
            admin.Get("Admin/UserDetail/999999");
            // An id that matches no user gives 404.
            Assert.Equal(HttpStatusCode.NotFound, admin.Status);
        }

        [Fact]
        public void ErrorShowsTheErrorPage()
        {
            var page = new Browser().Get("News/News/abc");
            // A non-numeric id yields the error page, which must not show exception text.
            Assert.Contains("Извините", page);
            Assert.DoesNotContain("Exception", page);
        }
    }
}
