namespace RENLEREN.Core.Objects.Shared.PlaceHolders
{
    /// <summary>
    /// Replaces the placeholder tokens of a text with the invariant text of their values; unknown tokens stay as they are.
    /// </summary>
    public class TextEvaluator
    {
        public static TextEvaluator CreateDefault()
        {
            return new TextEvaluator();
        }

        public string Evaluate(string text, PlaceHolderCollection marks)
        {
            Guard.Argument(marks, nameof(marks)).Against.Null();

            if (string.IsNullOrEmpty(text))
                return text;

            return PlaceHolder.TokenRegex.Replace(text, match =>
                marks.TryGet(match.Groups[1].Value, out var item)
                    ? PlaceHolder.FormatValue(item.Value)
                    : match.Value);
        }
    }
}
