using RtfPipe;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;

namespace Rtf2Html
{
    internal static class RtfHtmlConverter
    {
        private static readonly Dictionary<string, string> Styles = new Dictionary<string, string> { { "b", "b" }, { "strong", "b" }, { "i", "i" }, { "em", "i" }, { "u", "ul" } };

        public static string RtfToHtml(string rtf) => Rtf.ToHtml(rtf);

        public static string HtmlToRtf(string html)
        {
            html = Regex.Replace(html, @"<(head|script|style)\b.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            html = Regex.Replace(Regex.Replace(html, @"[ \t\r\n\f]+", " "), @"( *</?(p|div|li|h[1-6])\b[^>]*> *)+| *<br\b[^>]*> *", "\n", RegexOptions.IgnoreCase);
            string rtf = Regex.Replace(html, @"<(/?)(\w*)[^>]*>|[^<]+", token => token.Value[0] != '<' ? Escape(WebUtility.HtmlDecode(token.Value))
                : Styles.TryGetValue(token.Groups[2].Value.ToLowerInvariant(), out string style) ? @"\" + style + (token.Groups[1].Value == "" ? " " : "0 ") : "");
            return @"{\rtf1\ansi " + Regex.Replace(rtf, @"^(\\par | )+|(\\par | )+$", "") + "}";
        }

        private static string Escape(string text) => string.Concat(text.Select(character => character == '\n' ? @"\par " : character > 127 ? $@"\u{(short)character}?" : @"\{}".Contains(character) ? @"\" + character : character.ToString()));
    }
}
