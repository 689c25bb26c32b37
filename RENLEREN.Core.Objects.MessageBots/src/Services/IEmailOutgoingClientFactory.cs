/*
 * Builds outgoing email clients from EmailOutgoingSettings and takes them back through Release.
 */
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Email;
namespace RENLEREN.Core.Objects.MessageBots.Services {
	public interface IEmailOutgoingClientFactory {
		IEmailOutgoingClient Create(EmailOutgoingSettings settings);
		void Release(IEmailOutgoingClient client);
	}

}
