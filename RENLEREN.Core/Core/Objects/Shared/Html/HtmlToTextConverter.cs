using System.Net;
using System.Text.RegularExpressions;

namespace RENLEREN.Core.Objects.Shared.Html
{
    /// <summary>
    /// Plain text of HTML: scripts, styles and comments dropped, line breaks at br and at the end of blocks, tags stripped,
    /// entities decoded, blank runs collapsed.
    /// </summary>
    public class HtmlToTextConverter : IHtmlToTextConverter
    {
        private const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline | RegexOptions.CultureInvariant;

        private static readonly Regex Hidden = new Regex(@"<(script|style|head)\b[^>]*>.*?</\1\s*>|<!--.*?-->", Options);
        private static readonly Regex LineBreak = new Regex(@"<br\b[^>]*>|</(p|div|li|tr|h[1-6]|table|ul|ol)\s*>", Options);
        private static readonly Regex Tag = new Regex(@"<[^>]*>", Options);
        private static readonly Regex Spaces = new Regex(@"[ \t\f\v\u00A0]+", Options);
        private static readonly Regex SpacesAroundNewLine = new Regex(@" ?\n ?", Options);
        private static readonly Regex BlankLines = new Regex(@"\n{3,}", Options);

        public string GetText(string html)
        {
            if (string.IsNullOrEmpty(html))
                return html;

            var text = html.Replace("\r\n", "\n").Replace('\r', '\n');
            text = Hidden.Replace(text, string.Empty);
            // Source line breaks are plain white space in HTML; only markup breaks lines.
            text = text.Replace('\n', ' ');
            text = LineBreak.Replace(text, "\n");
            text = Tag.Replace(text, string.Empty);
            text = WebUtility.HtmlDecode(text);
            text = Spaces.Replace(text, " ");
            text = SpacesAroundNewLine.Replace(text, "\n");
            text = BlankLines.Replace(text, "\n\n");

            return text.Trim();
        }
    }
}
