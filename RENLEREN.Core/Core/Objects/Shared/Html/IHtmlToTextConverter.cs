namespace RENLEREN.Core.Objects.Shared.Html
{
    /// <summary>
    /// Gives the readable plain text of an HTML document.
    /// </summary>
    public interface IHtmlToTextConverter
    {
        string GetText(string html);
    }
}
