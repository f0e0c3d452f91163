/*
 * Turns user-entered article and comment text into HTML strings for views, using a small bracket
 * markup. Raw angle brackets are escaped first. Then the [cat] marker is removed, and [a href='…']
 * links, newlines and [img N src='…'] images become HTML. As a result, the only tags in the output
 * are the ones these replacements produce. Link and image URLs must pass IsAllowedUrl; when a URL
 * is refused, its bracket markup stays as plain text.
 */
using System;
using System.Web;
using System.Web.Mvc;
using System.Text.RegularExpressions;

namespace NewsPress.Infastr
{
    public static class NewsPressHelpers
    {
        /// <summary>
        /// Keeps only the text before the first [cat] marker, so "Intro[cat]Rest" gives "Intro",
        /// then formats it as PureString does. Text without the marker is formatted whole.
        /// </summary>
        public static string BeforeCat(this HtmlHelper helper,string input)
        {
            int i=input.IndexOf("[cat]");
                if (i != -1)
                {
                    input = input.Substring(0, i);
                }
          return PureString(helper,input);
        }
        public static string PureString(this HtmlHelper helper,string input)
        {

            // Escaping has to run before the link and image replacements. In the other order, the
            // generated <a> and <img> tags would be escaped too.
            input = ReplaceTag(input);
            input = DeleteCat(input);
            input = ReplaceA(input);
            input = AddBr(input);
            input = ReplaceImg(input);
            return input;
            
        }
        /// <summary>
        /// Comments get only escaping and line breaks, so link and image markup in them stays
        /// literal text.
        /// </summary>
        public static string Comment(this HtmlHelper helper, string input)
        {
            input = ReplaceTag(input);
            input = AddBr(input);
           
            return input;
        }
        public static string DeleteCat(string input)
        {
            input = Regex.Replace(input, @"\[cat\]", "");
            return input;
        }
        public static string AddBr(string input)
        {
           return  input.Replace("\n","<br/>");
        }
        public static string ReplaceA(string input)
        {
            string pattern = @"\[a\s*href='(.*?)'](.+?)\[/a\]";
            return Regex.Replace(input, pattern, m =>
            {
                string url = m.Groups[1].Value;
                if (!IsAllowedUrl(url))
                    return m.Value;
                return "<a href=\"" + HttpUtility.HtmlAttributeEncode(url) + "\">" + m.Groups[2].Value + "</a>";
            });
        }
        public static string ReplaceImg(string input)
        {
            // \d+ limits the width to digits, so [img 300 src='p.png'] becomes <img width="300"
            // src="p.png"/>, while a non-numeric width doesn't match and stays literal.
            string pattern = @"\[img\s*(\d+)\s*src='(.*?)']";
             return Regex.Replace(input, pattern, m =>
             {
                 string url = m.Groups[2].Value;
                 if (!IsAllowedUrl(url))
                     return m.Value;
                 return "<img width=\"" + m.Groups[1].Value + "\" src=\"" + HttpUtility.HtmlAttributeEncode(url) + "\"/>";
             });
        }
        /// <summary>
        /// A URL with no colon counts as relative and passes. A colon that comes after the first
        /// '/', '?' or '#' belongs to a path or query, as in "/a?t=1:2", and also passes. Otherwise
        /// the text before the colon, trimmed and lower-cased, must be http, https, ftp or mailto,
        /// so "JavaScript:x" gives "javascript" and is refused.
        /// </summary>
        private static bool IsAllowedUrl(string url)
        {
            int colon = url.IndexOf(':');
            if (colon == -1)
                return true;
            int end = url.IndexOfAny(new[] { '/', '?', '#' });
            if (end != -1 && end < colon)
                return true;
            string scheme = url.Substring(0, colon).Trim().ToLowerInvariant();
            return scheme == Uri.UriSchemeHttp || scheme == Uri.UriSchemeHttps
                || scheme == Uri.UriSchemeFtp || scheme == Uri.UriSchemeMailto;
        }
        public static string ReplaceTag(string input)
        {
            return input.Replace("<", "&lt").Replace(">", "&gt");
        }
    }
}
