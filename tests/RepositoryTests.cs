/*
 * Integration tests that drive the account and news repositories directly against the database and
 * rely on seeded data such as the admin account and the Block role. Test parallelization is off
 * for the whole assembly. Each test gets its own NewsContext, shared by both repositories, so
 * changes made through one are visible to the other. Unique names keep rows from repeated runs
 * apart.
 */
using System;
using System.Linq;
using NewsPress.Domain.Concrete;
using NewsPress.Domain.Entity;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NewsPress.Tests
{
    public class RepositoryTests
    {
        readonly NewsContext context = new NewsContext();
        readonly AccountRepository accounts;
        readonly NewsRepository news;

        public RepositoryTests()
        {
            accounts = new AccountRepository(context);
            news = new NewsRepository(context);
        }

        internal static string Unique(string prefix)
        {
            // Ten hex digits of a fresh GUID, so Unique("u") gives an 11-character name.
            return prefix + Guid.NewGuid().ToString("N").Substring(0, 10);
        }

        User NewUser(string password)
        {
            var user = new User { Username = Unique("r"), Password = password, Status = true };
            accounts.SaveUsers(user);
            return user;
        }

        [Fact]
        public void SeededAdminValidatesWithAllRolesAndUsernamesAreUnique()
        {
            Assert.True(accounts.ValidateUser("admin", "admin"));
            Assert.Equal(new[] { "Admin", "User", "Writer" }, accounts.GetRolesForUser("admin").OrderBy(f => f));
            Assert.True(accounts.RoleExists("Block"));
            Assert.ThrowsAny<Exception>(() => accounts.SaveUsers(new User { Username = "admin", Password = "x" }));
        }

        [Fact]
        public void PasswordsAreHashedAndWrongOnesOrBlockedUsersRefused()
        {
            var user = NewUser("secret");
            // Two users with the same password must store different values, and neither value may
            // contain the bare MD5 of that password.
            Assert.NotEqual(NewUser("secret").Password, user.Password);
            Assert.DoesNotContain(AccountRepository.getMd5Hash("secret"), user.Password);
            Assert.False(accounts.ValidateUser(user.Username, "wrong"));
            Assert.True(accounts.ValidateUser(user.Username, "secret"));
            // The test expects a stored MD5 of "old", saved as it is, to validate for "old".
            user.Password = AccountRepository.getMd5Hash("old");
            accounts.SaveUsers(user);
            Assert.True(accounts.ValidateUser(user.Username, "old"));
            accounts.AddUserToRole(new[] { user }, new[] { "Block" });
            Assert.False(accounts.ValidateUser(user.Username, "secret"));
        }

        [Fact]
        public void RolesFollowAddAndRemove()
        {
            var user = NewUser("p");
            accounts.AddUserToRole(new[] { user }, new[] { "User", "Writer" });
            // The upper-cased name means removal is expected to match usernames regardless of
            // case.
            accounts.RemoveUserFromRole(user.Username.ToUpper(), "User");
            Assert.Equal(new[] { "Writer" }, accounts.GetRolesForUser(user.Username));
            Assert.Null(accounts.GetUserByName(Unique("none")));
            var role = Unique("role");
            accounts.CreateRole(role);
            // A second context must see the role, so CreateRole has to persist it immediately.
            Assert.True(new AccountRepository(new NewsContext()).DeleteRole(role));
        }

        [Fact]
        public void CategoriesAndNewsAreFound()
        {
            var name = Unique("Кат");
            var category = new Category { RuCategory = name, EnCategory = name };
            news.AddCategory(category);
            // Lookup must ignore surrounding spaces and case, and return the very instance the
            // context already tracks.
            Assert.Same(category, news.GetCategoryByName("  " + name.ToLower() + " "));
            // An unknown category gives null, not an empty sequence.
            Assert.Null(news.GetNewsByEnCategory(Unique("none")));
            var user = NewUser("p");
            news.AddNews(new News { Title = "1", NewsText = "", Category = category, Author = user });
            news.AddNews(new News { Title = "2", NewsText = "", Category = category, Author = user });
            // News in a category come newest first.
            Assert.Equal(new[] { "2", "1" }, news.GetNewsByEnCategory(name).Select(f => f.Title));
            var dates = news.News.Select(f => f.NewsDate).ToList();
            Assert.Equal(dates.OrderByDescending(f => f), dates);
        }
    }
}
