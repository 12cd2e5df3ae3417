/*
 * Event for a sent message: its id, its sender and its Markdown text.
 */
namespace EvraNix.Chat.Events;

public record MessageSent
{
    public Guid Id { get; init; }
    public ParticipantId SenderId { get; init; }
    public Markdown Content { get; init; } = string.Empty;
}
