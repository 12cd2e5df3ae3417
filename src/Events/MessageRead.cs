/*
 * Event recording which participant read which message.
 */
namespace EvraNix.Chat.Events;

public record MessageRead
{
    public MessageId MessageId { get; init; }
    public ParticipantId ReadBy { get; init; }
}
