/*
 * Holds the ids that Program sends its seed commands to. Each is built from a fixed string through
 * ToGuid, so host code can refer to the seeded data by name.
 */
using EvraNix.Chat;
using EvraNix.Chat.Extensions;

namespace ChatHost;

/// <summary>The ids of what the host defines at start.</summary>
public static class Seed
{
    public static readonly WorkspaceId Workspace = new("workspace:support".ToGuid());
    public static readonly ParticipantId Ada = new("participant:ada".ToGuid());
    public static readonly ParticipantId Bob = new("participant:bob".ToGuid());
    public static readonly ChannelId General = new("channel:general".ToGuid());
    public static readonly ChannelId Orders = new("channel:orders".ToGuid());
}
