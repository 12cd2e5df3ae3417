/*
 * Command to create a named channel in a workspace. Id defaults to a new Guid, and Tags may be
 * null.
 */
using EvraNix.Tags;

namespace EvraNix.Chat.Commands;

public record DefineChannel
{
    public Guid Id { get; init; } = Guid.NewGuid();
    public WorkspaceId WorkspaceId { get; init; }
    public string Name { get; init; } = string.Empty;
    public List<ExternalReference>? Tags { get; init; }
}
