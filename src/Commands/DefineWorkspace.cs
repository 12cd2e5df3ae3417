/*
 * Command to create a named workspace. Id defaults to a new Guid.
 */
namespace EvraNix.Chat.Commands;

public record DefineWorkspace
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public string Name { get; init; } = string.Empty;
}
