/*
 * Declares the inputs of a chat message component: the message, its sender, its delivery state, a
 * retry callback and overridable label texts with English defaults, with a participant read model
 * injected for use by the markup.
 */
using EvraNix.Chat.ReadModels;
using EvraNix.Chat.Rendering;
using Microsoft.AspNetCore.Components;
using Message = EvraNix.Chat.ReadModels.Message;

namespace EvraNix.Chat.Components;

public partial class ChatMessageView
{
    [Parameter] public Message Message { get; set; }
    [Parameter] public ParticipantId SenderId { get; set; }
    [Parameter] public string OwnLabel { get; set; }
    [Parameter] public DeliveryState DeliveryState { get; set; }
    [Parameter] public EventCallback OnRetry { get; set; }
    /// <summary>
    /// Defaults to true, so a message is treated as the start of a group unless the parent says
    /// otherwise.
    /// </summary>
    [Parameter] public bool IsGroupStart { get; set; } = true;
    [Parameter] public string UnknownSenderLabel { get; set; } = "Unknown";
    [Parameter] public string SendingLabel { get; set; } = "Sending…";
    [Parameter] public string NotDeliveredLabel { get; set; } = "Not delivered";
    [Parameter] public string RetryLabel { get; set; } = "Retry";

    [Inject] private ParticipantReadModel ParticipantReadModel { get; set; }
}
