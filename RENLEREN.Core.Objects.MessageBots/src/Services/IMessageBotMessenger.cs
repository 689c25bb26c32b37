/*
 * Sends a MessageInfo with a settings map, naming the target queue by both its Guid and its name;
 * the call is synchronous.
 */
using RENLEREN.Core.Objects.MessageBots.Common;
using System;
using System.Collections.Generic;
namespace RENLEREN.Core.Objects.MessageBots.Services {
	public interface IMessageBotMessenger {
		void Send(MessageInfo message, IDictionary<string, object> settings, Guid queueId, string queueName);
	}

}
