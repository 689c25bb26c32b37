/*
 * Checks a MessageBot for an upgrade code and user name; the returned Task carries no result.
 */
using RENLEREN.Core.Objects.MessageBots.ObjectModels;
using System.Threading.Tasks;

namespace RENLEREN.Core.Objects.MessageBots.Services {
	public interface IMessageBotLicenseValidator {
		Task ValidateAsync(
			MessageBot messageBot, string upgradeCode, string userName);
	}

}
