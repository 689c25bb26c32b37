/*
 * Obtains files for a message bot from an upgradeCode and a map of string parameters. The
 * extractor method yields a sequence of files, while each of the other three methods yields a
 * single IFileInstance.
 */
using RENLEREN.Core.Objects.Shared.Files;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace RENLEREN.Core.Objects.MessageBots.Services {

	public interface IMessageBotFileProvider {
		Task<IEnumerable<IFileInstance>> GetFromExtractorAsync(
			string upgradeCode, IDictionary<string, string> parameters);
		Task<IFileInstance> GetConsultaCSVAsync(
			string upgradeCode, IDictionary<string, string> parameters);
		Task<IFileInstance> GetConsultaExcelAsync(
			string upgradeCode, IDictionary<string, string> parameters);
		Task<IFileInstance> GetRPTExportAsync(string upgradeCode, IDictionary<string, string> parameters);
	}

}
