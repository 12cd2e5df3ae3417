/*
 * Event carrying only the added participant's id. Nothing in it names a channel.
 */
namespace EvraNix.Chat.Events;

public record ChannelParticipantAdded
{
    public ParticipantId ParticipantId { get; init; }
}
