using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace TalveVio.Mobile.Utilities
{
    /// <summary>
    /// Prepares the XHTML of e-book sections for the reader's web view.
    /// </summary>
    public static class HtmlHelper
    {
        private static readonly Regex BodyRegex = new Regex(@"<body[^>]*>(.*)</body\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex CssCommentRegex = new Regex(@"/\*.*?\*/", RegexOptions.Singleline);
        private static readonly Regex ImageReferenceRegex = new Regex(@"(\b(?:src|xlink:href|href)\s*=\s*)([""'])(.*?)\2", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex ScriptRegex = new Regex(@"<script\b[^>]*/>|<script\b[^>]*>.*?</script\s*>|<!--.*?-->", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        private static readonly Regex WhiteSpaceRegex = new Regex(@"\s+");

        /// <summary>
        /// The inner HTML of the body element, or the whole text when it has no body.
        /// </summary>
        public static string GetHtmlBodyContent(string html)
        {
            var match = BodyRegex.Match(html);
            return match.Success ? match.Groups[1].Value.Trim() : html;
        }

        /// <summary>
        /// Drops comments and needless white space from a stylesheet.
        /// </summary>
        public static string MinifyCss(string css)
        {
            css = WhiteSpaceRegex.Replace(CssCommentRegex.Replace(css ?? string.Empty, string.Empty), " ");
            return Regex.Replace(css, @"\s*([{};:,>])\s*", "$1").Trim();
        }

        /// <summary>
        /// Points every reference to a book image at its data URI. References are relative to the
        /// section file ("../images/a.png"), the keys to the package ("images/a.png").
        /// </summary>
        public static string ReplaceImages(string html, Dictionary<string, string> images)
        {
            return ImageReferenceRegex.Replace(html, match =>
            {
                var reference = match.Groups[3].Value;
                while (reference.StartsWith("../") || reference.StartsWith("./"))
                {
                    reference = reference.Substring(reference.IndexOf('/') + 1);
                }
                var image = images.FirstOrDefault(x => x.Key == reference || x.Key.EndsWith("/" + reference));
                return image.Key == null ? match.Value : match.Groups[1].Value + match.Groups[2].Value + image.Value + match.Groups[2].Value;
            });
        }

        /// <summary>
        /// Removes what the reader must not run or show: scripts and comments. The markup itself
        /// stays, because the result is what the reader displays.
        /// </summary>
        public static string StripHtmlTags(string html)
        {
            return ScriptRegex.Replace(html ?? string.Empty, string.Empty);
        }
    }
}
