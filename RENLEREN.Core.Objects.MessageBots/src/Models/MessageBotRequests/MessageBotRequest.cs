/*
 * Models a message bot request as an aggregate root that owns its parameters and is identified by
 * its Id alone. Create gives it a fresh Id and the current local time, turns a name/value
 * dictionary into parameter entities, and records a creation event that carries the parameters
 * back as a string dictionary. The constructor links each parameter to the request before storing
 * it, because a parameter's identity includes its owning request.
 */
using RENLEREN.Core.BuildingBlocks.Domain.Models;
using RENLEREN.Core.Objects.Shared;
using System;
using System.Collections.Generic;
using System.Linq;

namespace RENLEREN.Core.Objects.MessageBots.Models.MessageBotRequests
{
	public class MessageBotRequest : AggregateRoot
	{
		private readonly List<MessageBotRequestParameter> parameters = new List<MessageBotRequestParameter>();

		public MessageBotRequest(
			MessageBotRequestId id, UpgradeCode upgradeCode,
			DateTime requestTime, string userName, IList<MessageBotRequestParameter> parameters)
		{
			Guard.Argument(id, nameof(id)).Against.Null();
			Guard.Argument(upgradeCode, nameof(upgradeCode)).Against.Default();


			Id = id;
			UpgradeCode = upgradeCode;
			RequestTime = requestTime;
			UserName = userName;

			// A null or empty list leaves the request with no parameters. Otherwise each parameter
			// is given this request as its owner before it is stored, so the objects passed in are
			// changed.
			if (parameters != null && parameters.Count > 0)
			{
				foreach (var p in parameters)
					p.Request = this;

				this.parameters.AddRange(parameters);
			}
		}

		public MessageBotRequestId Id { get; }

		public UpgradeCode UpgradeCode { get; }

		public DateTime RequestTime { get; }

		public string UserName { get; }

		public IReadOnlyCollection<MessageBotRequestParameter> Parameters => parameters;

		public static MessageBotRequest Create(UpgradeCode upgradeCode, string userName)
		{
			return Create(upgradeCode, userName, null);
		}


		public static MessageBotRequest Create(UpgradeCode upgradeCode, string userName, IDictionary<string, object> parameters)
		{

			var request = new MessageBotRequest(
				MessageBotRequestId.NewId(), upgradeCode,
				DateTime.Now, userName, ParseParameters(parameters));

			// The event's dictionary is rebuilt from the stored parameters. On this path the names
			// come from dictionary keys, so they are unique and ToDictionary meets no duplicates.
			request.AddEvent(new MessageBotRequestCreateEvent(
			  request.Id.Value,
			  request.UpgradeCode,
			  request.UserName,
			  request.parameters.ToDictionary(p => p.Name, p => p.Value)
			  ));

			return request;
		}

		private static IList<MessageBotRequestParameter> ParseParameters(IDictionary<string, object> parameters)
		{
			if (parameters == null)
				return new List<MessageBotRequestParameter>();

			// A null value becomes a null string; any other value is stored through its ToString.
			return parameters
				.Select(p => new MessageBotRequestParameter(p.Key, p.Value?.ToString()))
				.ToList();
		}

		protected override IEnumerable<object> GetIdentityComponents()
		{
			yield return Id;
		}
	}
}
