/*
 * Holds the logic behind a chat panel for one channel. It looks up the channel in the injected
 * read model by ChannelId, sends non-blank text as a SendMessage command through the command bus,
 * and passes close clicks on to the parent's OnClose callback.
 */
using EvraNix.Chat.Commands;
using EvraNix.Chat.ReadModels;
using MicroPlumberd;
using Microsoft.AspNetCore.Components;

namespace EvraNix.Chat.Components;

public partial class ChatWidget
{
    [Parameter] public ChannelId ChannelId { get; set; }
    [Parameter] public ParticipantId SenderId { get; set; }
    [Parameter] public RenderFragment Header { get; set; }
    [Parameter] public EventCallback OnClose { get; set; }
    [Parameter] public string Title { get; set; } = "Chat";
    [Parameter] public string CloseLabel { get; set; } = "Close";
    [Parameter] public string Placeholder { get; set; } = "Write a message…";
    [Parameter] public string SendLabel { get; set; } = "Send";
    [Parameter] public string EmptyLabel { get; set; } = "No messages yet.";

    [Inject] private ICommandBus CommandBus { get; set; }
    [Inject] private ChannelReadModel ChannelReadModel { get; set; }

    /// <summary>
    /// Looked up again on every access with no caching, so each render sees the read model's
    /// current state.
    /// </summary>
    private ChannelModel Channel => ChannelReadModel.GetById(ChannelId);

    private async Task SendMessage(string message)
    {
        // Null, empty or whitespace-only input returns without sending anything. Other text is
        // sent exactly as typed, without trimming.
        if (string.IsNullOrWhiteSpace(message))
            return;

        // The command is addressed by ChannelId and also carries it in its body, along with the
        // sender.
        await CommandBus.SendAsync(ChannelId, new SendMessage
        {
            ChannelId = ChannelId,
            SenderId = SenderId,
            Content = message
        });
    }

    private async Task OnCloseClick()
    {
        await OnClose.InvokeAsync();
    }
}
