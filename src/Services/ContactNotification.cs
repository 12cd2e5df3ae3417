namespace EvraNix.Chat.Services;

/// <summary>
/// A contact request handed to <see cref="IEmailNotificationService.NotifyTeamAsync"/>.
/// </summary>
public record ContactNotification;
