/*
 * Domain exception for an outbox id with no matching outbox. The constructor is private, so Create
 * builds each instance and quotes the id, e.g. "abc" gives: Message outbox 'abc' not found.
 */
using RENLEREN.Core.BuildingBlocks.Domain;

namespace RENLEREN.Core.Objects.MessageBots.Models.MessageOutboxes
{
  public class MessageOutboxNotFoundException : DomainException
  {
    private MessageOutboxNotFoundException(string message)
      : base(message)
    { }


    public static MessageOutboxNotFoundException Create(string outboxId)
    {
      return new MessageOutboxNotFoundException("Message outbox '" + outboxId + "' not found.");
    }
  }
}
