using EvraNix.Tags;

namespace EvraNix.Chat.Events;

public record ChannelDefined
{
    public WorkspaceId WorkspaceId { get; init; }
    public string Name { get; init; } = string.Empty;
    /// <summary>Null when the channel has no tags.</summary>
    public List<ExternalReference>? Tags { get; init; }
}
