namespace RENLEREN.Core.Objects.MessageBots.Utils
{
    internal static class DateTimeUtilities
    {
        /// <summary>
		/// Obtém a maior data de uma lista de datas. As datas nulas são ignoradas. Veja <see cref="System.DateTime.MaxValue"/>.
		/// </summary>
		/// <param name="dates">Lista de datas.</param>
		/// <returns>A data máxima.</returns>
		public static DateTime MaxDate(params DateTime?[] dates)
        {
            // A null date becomes DateTime.MinValue. An empty argument list makes Max throw
            // InvalidOperationException.
            return dates.Select(d => d.GetValueOrDefault()).Max();
        }

        /// <summary>
		/// Obtém a menor data de uma lista de datas. As datas nulas são consideradas como <see cref="System.DateTime.MinValue"/>.
		/// </summary>
		/// <param name="dates">Lista de datas.</param>
		/// <returns>A data mínima.</returns>
		public static DateTime MinDate(params DateTime?[] dates)
        {
            // Because nulls map to MinValue, a single null makes the result MinValue. An empty
            // argument list makes Min throw.
            return dates.Select(d => d.GetValueOrDefault()).Min();
        }
    }
}
