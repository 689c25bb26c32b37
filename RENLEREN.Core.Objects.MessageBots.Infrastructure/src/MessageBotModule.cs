/*
 * Adds no members of its own: an ObjectsModule that also serves as IMessageBotModule, handing the
 * service provider to the base.
 */
namespace RENLEREN.Core.Objects.MessageBots.Infrastructure
{
    using Application.Contracts;
    using Core.Objects.Infrastructure;
    using System;

    public class MessageBotModule : ObjectsModule, IMessageBotModule
    {
        public MessageBotModule(IServiceProvider serviceProvider) : base(serviceProvider)
        {
        }
    }
}
