/*
 * Converts RTF to HTML through RtfPipe and reduces HTML to plain text by dropping head, script and
 * style blocks and all tags, then decoding entities.
 */
using RtfPipe;
using System.Net;
using System.Text.RegularExpressions;

namespace Rtf2Html
{
    internal static class RtfHtmlConverter
    {
        public static string RtfToHtml(string rtf) => Rtf.ToHtml(rtf);

        public static string HtmlToText(string html)
        {
            html = Regex.Replace(html, @"<(head|script|style)\b.*?</\1>", "", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            // Collapses whitespace first, then turns block tags and br into single newlines.
            html = Regex.Replace(Regex.Replace(html, @"[ \t\r\n\f]+", " "), @"( *</?(p|div|li|h[1-6])\b[^>]*> *)+| *<br\b[^>]*> *", "\n", RegexOptions.IgnoreCase);
            return WebUtility.HtmlDecode(Regex.Replace(html, "<[^>]*>", "")).Trim(' ', '\n');
        }
    }
}
