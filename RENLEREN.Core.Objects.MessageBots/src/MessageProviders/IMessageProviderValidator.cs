/*
 * Validates one provider of a MessageBot, reporting through the shared ValidationContext under the
 * given path.
 */
using RENLEREN.Core.Objects.MessageBots.ObjectModels;
using RENLEREN.Core.Objects.Shared.Validations;

namespace RENLEREN.Core.Objects.MessageBots.MessageProviders {
	public interface IMessageProviderValidator {
		void Validate(ValidationContext<MessageBot> context, IMessageProvider messageProvider, string path);
	}

}
