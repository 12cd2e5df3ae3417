namespace EvraNix.Chat;

/// <summary>
/// Server-wide tunables for the chat module. Bound from <c>Chat:Server</c>; the
/// server and projections read it via <see cref="Microsoft.Extensions.Options.IOptions{TOptions}"/>.
/// Lives in the main assembly so both the projections and the server pipeline share
/// one type.
/// </summary>
public class ChatServerOptions
{
    /// <summary>
    /// When true, <c>SendMessageCommand</c> against a channel with no prior user events
    /// returns <see cref="SendResult.NotFound"/> instead of auto-creating the channel with the
    /// command's UserId as Owner. Default false preserves today's permissive behavior so
    /// existing deployments must opt in explicitly. Bind in the host app's
    /// <c>Chat:Server</c> section.
    /// </summary>
    public bool RefuseSendsOnChannelsWithoutMembership { get; set; }
}
