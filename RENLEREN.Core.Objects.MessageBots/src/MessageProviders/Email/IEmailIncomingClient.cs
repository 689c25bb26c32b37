/*
 * Contract for pulling email from an incoming mailbox and passing the accepted messages to a
 * caller-supplied handler.
 */
using RENLEREN.Core.Objects.MessageBots.Models.Messages;
using System;
using System.Threading;
using System.Threading.Tasks;
namespace RENLEREN.Core.Objects.MessageBots.MessageProviders.Email {
	public interface IEmailIncomingClient {

		/// <summary>
		/// lastSync may be null. The filter maps a summary to bool, the handler receives a
		/// MessagePrototype, and the call yields a string.
		/// </summary>
		Task<string> ReceiveAsync(
			DateTime? lastSync, string lastUid,
			Func<EmailMessageSummary, bool> filter,
			Action<MessagePrototype> saveMessageHandler,
			CancellationToken cancellationToken);

	}

}
