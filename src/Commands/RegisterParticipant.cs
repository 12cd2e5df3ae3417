/*
 * Command to register a participant by name. The e-mail address may be null.
 */
namespace EvraNix.Chat.Commands;

public record RegisterParticipant
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public string Name { get; init; } = string.Empty;
    public string? Email { get; init; }
}
