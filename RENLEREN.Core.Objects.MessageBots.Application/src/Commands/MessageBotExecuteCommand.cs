/*
 * Carries the upgrade code that names a message bot and the parameters to run it with, and both
 * are checked when the object is constructed.
 */
using System.Collections.Generic;
using RENLEREN.Core.BuildingBlocks.Application;

namespace RENLEREN.Core.Objects.MessageBots.Application.Commands
{
    public class MessageBotExecuteCommand : CommandBase
    {
        /// <summary>
        /// This parameterless constructor leaves both properties null, which is why the handler
        /// checks them again.
        /// </summary>
        protected MessageBotExecuteCommand() { }
        public MessageBotExecuteCommand(string upgradeCode, IDictionary<string, object> parameters)
        {
            Guard.Argument(upgradeCode, nameof(upgradeCode)).Against.NullOrWhiteSpace();
            Guard.Argument(parameters, nameof(parameters)).Against.Null();
            UpgradeCode = upgradeCode;
            Parameters = parameters;
        }
        public string UpgradeCode { get; internal set; }
        public IDictionary<string, object> Parameters { get; private set; }
    }
}
