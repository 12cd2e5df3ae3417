/*
 * Event with a participant's name and e-mail. Both default to empty rather than null.
 */
namespace EvraNix.Chat.Events;

public record ParticipantRegistered
{
    public string Name { get; init; } = string.Empty;
    public string Email { get; init; } = string.Empty;
}
