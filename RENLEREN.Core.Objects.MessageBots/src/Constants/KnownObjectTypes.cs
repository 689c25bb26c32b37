/*
 * Fixed string identifiers for object types; as constants, their values are compiled into each
 * place that uses them.
 */
namespace RENLEREN.Core.Objects.MessageBots.Constants
{
    internal class KnownObjectTypes
    {
        public const string Grid = "RENLEREN.ConsultaGrid";
        public const string RPT = "RENLEREN.ConsultaRPT";
        public const string Form = "RENLEREN.Form";
        public const string Connection = "RENLEREN.Connection";
        public const string FileExtractor = "RENLEREN.FileExtractor";
    }
}
