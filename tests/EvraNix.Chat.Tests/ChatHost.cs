/*
 * Wires the chat module for tests with the same command handlers, read models and processor as the
 * example host. It adds the given e-mail service instance as a singleton. RecordingEmail keeps
 * each new-message notification in order for assertions and ignores team notifications.
 */
using EvraNix.Chat.CommandHandlers;
using EvraNix.Chat.Processors;
using EvraNix.Chat.ReadModels;
using EvraNix.Chat.Services;
using MicroPlumberd;
using Microsoft.Extensions.DependencyInjection;

namespace EvraNix.Chat.Tests;

/// <summary>Wires the module through the stand-in plumber the way a host does.</summary>
public static class ChatHost
{
    public static IServiceCollection AddChatModule(this IServiceCollection services, IEmailNotificationService email) => services
        .AddPlumberd()
        .AddCommandHandler<WorkspaceCommandHandler>()
        .AddCommandHandler<ParticipantCommandHandler>()
        .AddCommandHandler<ChannelCommandHandler>()
        .AddEventHandler<ChannelReadModel>()
        .AddEventHandler<ParticipantReadModel>()
        .AddEventHandler<WorkspaceReadModel>()
        .AddEventHandler<ChannelMembershipCoverageModel>()
        .AddEventHandler<EmailNotificationProcessor>()
        .AddSingleton(email);

    /// <summary>
    /// Each call builds a new provider, and with it a new event log and new read models. When no
    /// service is passed, a private RecordingEmail is used that callers cannot read.
    /// </summary>
    public static ServiceProvider Build(IEmailNotificationService? email = null) =>
        new ServiceCollection().AddChatModule(email ?? new RecordingEmail()).BuildServiceProvider();
}

public sealed class RecordingEmail : IEmailNotificationService
{
    public List<(ChannelId Channel, string Content, ParticipantId Sender)> Sent { get; } = new();

    public Task NotifyTeamAsync(ContactNotification notification) => Task.CompletedTask;

    public Task NotifyNewMessageAsync(ChannelId channelId, string content, ParticipantId senderId)
    {
        Sent.Add((channelId, content, senderId));
        return Task.CompletedTask;
    }
}
