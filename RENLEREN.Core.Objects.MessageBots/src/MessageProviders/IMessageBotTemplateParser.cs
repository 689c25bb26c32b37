/*
 * Contract that turns the template named by templateId, plus a map of field names to string
 * values, into a finished string.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders {
	public interface IMessageBotTemplateParser {
		Task<string> ParseAsync(string templateId, IDictionary<string, string> fields, CancellationToken cancellationToken);
	}

}
