namespace RENLEREN.Core.Objects.MessageBots.Utils
{
    internal static class StringUtilities
    {
        /// <summary>
		/// Verifica se a string informada é igual a uma das strings esperadas. Executa uma comparação Ordinal {Case-Sensitive}.
		/// </summary>
		/// <param name="source">String de origem a ser avaliada.</param>
		/// <param name="expected">Lista de valores esperados.</param>
		/// <returns>True se a string de origem for igual a uma das strings esperadas.</returns>
		/// <remarks>
		/// Fonte: https://docs.microsoft.com/en-us/visualstudio/code-quality/ca1310-specify-stringcomparison-for-correctness
		/// </remarks>
		public static bool Match(string source, params string[] expected)
        {
            // Case-sensitive ordinal comparison, so "abc" does not match "ABC". A null source
            // matches only a null entry in expected.
            return expected.Contains(source, StringComparer.Ordinal);
        }

        /// <summary>
        /// Verifica se a string informada é igual a uma das strings esperadas. Executa uma comparação Ordinal e Case-Insensitive.
        /// </summary>
        /// <param name="source">String de origem a ser avaliada.</param>
        /// <param name="expected">Lista de valores esperados.</param>
        /// <returns>True se a string de origem for igual a uma das strings esperadas.</returns>
        /// <remarks>
        /// Fonte: https://docs.microsoft.com/en-us/visualstudio/code-quality/ca1310-specify-stringcomparison-for-correctness
        /// </remarks>
        public static bool MatchIgnoreCase(this string source, params string[] expected)
        {
            // With ordinal ignore-case, "abc" matches "ABC". The comparison does not depend on
            // culture.
            return expected.Contains(source, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Retirar as quebras de linhas do início e do fim. Mantém as quebras de linhas do meio.
        /// </summary>
        /// <param name="source">String de origem.</param>
        /// <returns>String de origem sem as quebras de linhas iniciais e finais.</returns>
        public static string TrimNewLines(string source)
        {
            // Loops so that repeated leading newlines are all removed, not just the first one.
            while (source?.StartsWith(Environment.NewLine) == true)
                source = source.Substring(Environment.NewLine.Length);

            while (source?.EndsWith(Environment.NewLine) == true)
                source = source.Substring(0, source.Length - Environment.NewLine.Length);

            return source;
        }
    }
}
