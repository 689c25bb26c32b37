/*
 * Builds incoming email clients from settings and takes them back through Release.
 */
namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Email {
	public interface IEmailIncomingClientFactory {
		IEmailIncomingClient Create(EmailIncomingSettings settings);
		void Release(IEmailIncomingClient client);
	}

}
