/*
 * HTTP helpers for end-to-end tests against a running NewsPress site. Each Browser keeps its own
 * cookies, so it acts as one separate session, and automatic redirects are off so that tests can
 * assert the redirect status and its target. Logon and Register build such sessions by posting the
 * site's forms.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using Xunit;

namespace NewsPress.Tests
{
    // One user's browser on the site that the README's test command started.
    public class Browser
    {
        /// <summary>
        /// NEWSPRESS_URL overrides the address; relative request paths resolve against it.
        /// </summary>
        static readonly Uri Site = new Uri(Environment.GetEnvironmentVariable("NEWSPRESS_URL") ?? "http://127.0.0.1:8080/");
        readonly HttpClient http = new HttpClient(new HttpClientHandler { CookieContainer = new CookieContainer(), AllowAutoRedirect = false }) { BaseAddress = Site };
        public HttpStatusCode Status;
        public string Location;

        public string Get(string url)
        {
            return Send(http.GetAsync(url));
        }

        // Fields as name, value, name, value...
        public string Post(string url, params string[] fields)
        {
            var form = new List<KeyValuePair<string, string>>();
            // Fields are read two at a time, so Post(url, "a", "1", "b", "2") sends a=1&b=2; an
            // odd count fails on the missing value.
            for (int i = 0; i < fields.Length; i += 2)
                form.Add(new KeyValuePair<string, string>(fields[i], fields[i + 1]));
            return Send(http.PostAsync(url, new FormUrlEncodedContent(form)));
        }

        string Send(System.Threading.Tasks.Task<HttpResponseMessage> request)
        {
            // Blocks until the response arrives; Status and Location describe only the latest
            // response.
            var response = request.Result;
            Status = response.StatusCode;
            var location = response.Headers.Location;
            // An absolute URL on the site's own host and port becomes its path and query, such as
            // /Account/UserProfile; relative or foreign locations keep their text.
            Location = location == null ? null : location.IsAbsoluteUri && location.Authority == Site.Authority ? location.PathAndQuery : location.OriginalString;
            return response.Content.ReadAsStringAsync().Result;
        }

        public static Browser Logon(string username, string password)
        {
            var browser = new Browser();
            browser.Post("Account/Logon", "Username", username, "Password", password);
            Assert.Equal(HttpStatusCode.Found, browser.Status);
            return browser;
        }

        // A newly registered user, signed in, with the roles given beside User.
        public static Browser Register(out string username, params string[] roles)
        {
            username = RepositoryTests.Unique("u");
            var browser = new Browser();
            browser.Post("Account/Registration", "Username", username, "Password", "pw", "RePassword", "pw");
            Assert.Equal("/Account/UserProfile", browser.Location);
            foreach (var role in roles)
                Logon("admin", "admin").Post("Admin/AddUserToRole", "username", username, "roles", role);
            return browser;
        }
    }
}
