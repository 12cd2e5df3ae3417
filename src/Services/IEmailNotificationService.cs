/*
 * Declares email notices for a team contact and for a new channel message.
 */
namespace EvraNix.Chat.Services;

public interface IEmailNotificationService
{
    Task NotifyTeamAsync(ContactNotification notification);
    Task NotifyNewMessageAsync(ChannelId channelId, string content, ParticipantId senderId);
}
