// Stand-in for the platform's licence server, which can't be had here: it always refuses, so the
// licence check stays in force and a bot run stops at it.
using RENLEREN.Core.Objects.MessageBots.ObjectModels;
using RENLEREN.Core.Objects.MessageBots.Services;

namespace Backend.Stubs
{
    /// <summary>
    /// Refuses every bot, whatever the code and user.
    /// </summary>
    public class LicenseValidator : IMessageBotLicenseValidator
    {
        public Task ValidateAsync(MessageBot messageBot, string upgradeCode, string userName)
        {
            throw new UnauthorizedAccessException($"No licence allows message bot {upgradeCode} to run for user {userName}.");
        }
    }
}
