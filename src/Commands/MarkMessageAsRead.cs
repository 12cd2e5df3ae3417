/*
 * Command recording that a participant read a message. Id is new unless set.
 */
namespace EvraNix.Chat.Commands;

public record MarkMessageAsRead
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public MessageId MessageId { get; init; }
    public ParticipantId ReadBy { get; init; }
}
