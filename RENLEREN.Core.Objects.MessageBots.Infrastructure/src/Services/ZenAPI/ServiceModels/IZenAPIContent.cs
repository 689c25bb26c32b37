/*
 * Adds no members; it only extends IZenviaContent under a separate internal name.
 */
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia.ServiceModels;

namespace RENLEREN.Core.Objects.MessageBots.Infrastructure.Services.ZenAPI.ServiceModels
{
    internal interface IZenAPIContent : IZenviaContent
    {
    }
}
