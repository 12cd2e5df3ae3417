using EvraNix.Chat.ReadModels;

namespace EvraNix.Chat.Rendering;

/// <summary>
/// A persisted Message ready to render. <paramref name="IsGroupStart"/> marks the
/// first row of a group; <paramref name="DeliveryState"/> is optional.
/// </summary>
public sealed record MessageRow(
    ReadModels.Message Message,
    bool IsGroupStart,
    DeliveryState? DeliveryState = null) : TranscriptItem;
