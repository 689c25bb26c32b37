// Stand-in for the platform's renderers of linked reports, query exports and file extractors,
// which can't be had here: each returns a small file made from its input.
using System.Text;
using RENLEREN.Core.Objects.MessageBots.Services;
using RENLEREN.Core.Objects.Shared.Files;
using RENLEREN.Core.Objects.Shared.Media;

namespace Backend.Stubs
{
    /// <summary>
    /// Writes the object's code and parameters as "name;value" lines into a file of the asked kind.
    /// </summary>
    public class FileProvider : IMessageBotFileProvider
    {
        public Task<IEnumerable<IFileInstance>> GetFromExtractorAsync(string upgradeCode, IDictionary<string, string> parameters)
            => Task.FromResult<IEnumerable<IFileInstance>>(new[] { Create(upgradeCode, parameters, "txt", "text/plain") });

        public Task<IFileInstance> GetConsultaCSVAsync(string upgradeCode, IDictionary<string, string> parameters)
            => Task.FromResult(Create(upgradeCode, parameters, "csv", "text/csv"));

        public Task<IFileInstance> GetConsultaExcelAsync(string upgradeCode, IDictionary<string, string> parameters)
            => Task.FromResult(Create(upgradeCode, parameters, "xlsx", "application/vnd.openxmlformats-officedocument.spreadsheetml.sheet"));

        public Task<IFileInstance> GetRPTExportAsync(string upgradeCode, IDictionary<string, string> parameters)
            => Task.FromResult(Create(upgradeCode, parameters, "pdf", "application/pdf"));

        private static IFileInstance Create(string upgradeCode, IDictionary<string, string> parameters, string extension, string mimeType)
        {
            var text = new StringBuilder().AppendLine($"object;{upgradeCode}");
            foreach (var parameter in parameters ?? new Dictionary<string, string>())
                text.AppendLine($"{parameter.Key};{parameter.Value}");

            return new ByteArrayFileInstance(Encoding.UTF8.GetBytes(text.ToString()), $"{upgradeCode.Trim('{', '}')}.{extension}", MimeType.Parse(mimeType));
        }
    }
}
