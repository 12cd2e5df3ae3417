using EvraNix.Chat.Events;
using EvraNix.Chat.Services;
using MicroPlumberd;

namespace EvraNix.Chat.Processors;

/// <summary>
/// Listens for channel messages and requests email notifications for them.
/// </summary>
[EventHandler]
public partial class EmailNotificationProcessor(IEmailNotificationService emailService)
{
    /// <summary>
    /// Each MessageSent triggers one notification request. The channel comes from the stream id,
    /// not from the event.
    /// </summary>
    private async Task Given(Metadata m, MessageSent ev)
    {
        var channelId = m.StreamId<ChannelId>();
        await emailService.NotifyNewMessageAsync(channelId, ev.Content, ev.SenderId);
    }
}
