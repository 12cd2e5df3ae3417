/*
 * Event naming a defined workspace. Name defaults to empty.
 */
namespace EvraNix.Chat.Events;

public record WorkspaceDefined
{
    public string Name { get; init; } = string.Empty;
}
