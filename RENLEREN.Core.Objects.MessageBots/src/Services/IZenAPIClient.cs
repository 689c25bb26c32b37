/*
 * Zenvia API client contract that sends either a prebuilt request string or a MessageInfo; both
 * overloads yield a ZenviaMessageResult.
 */
using RENLEREN.Core.Objects.MessageBots.Common;
using RENLEREN.Core.Objects.MessageBots.MessageProviders.Zenvia;
using System.Threading;
using System.Threading.Tasks;
namespace RENLEREN.Core.Objects.MessageBots.Services {
	public interface IZenAPIClient {
		/// <summary>
		/// messageRequest is sent as an already built request text.
		/// </summary>
		Task<ZenviaMessageResult> SendAsync(string messageRequest, CancellationToken cancellationToken);
		Task<ZenviaMessageResult> SendAsync(MessageInfo messageInfo, CancellationToken cancellationToken);
	}

}
