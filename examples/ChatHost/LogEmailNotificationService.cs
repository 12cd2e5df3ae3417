/*
 * Meets the e-mail notification contract by logging instead of sending. Both methods write one
 * information entry through the injected logger and return an already completed task, so callers
 * never wait on delivery.
 */
using EvraNix.Chat;
using EvraNix.Chat.Services;

namespace ChatHost;

/// <summary>The host owns mail delivery; this one writes each notification to the log.</summary>
public class LogEmailNotificationService(ILogger<LogEmailNotificationService> logger) : IEmailNotificationService
{
    public Task NotifyTeamAsync(ContactNotification notification)
    {
        logger.LogInformation("E-mail to the team: {Notification}", notification);
        return Task.CompletedTask;
    }

    public Task NotifyNewMessageAsync(ChannelId channelId, string content, ParticipantId senderId)
    {
        // The message text goes into the log in full, with no shortening.
        logger.LogInformation("E-mail notification: new message in channel {ChannelId} from {SenderId}: {Content}", channelId, senderId, content);
        return Task.CompletedTask;
    }
}
