namespace EvraNix.Chat.Rendering;

/// <summary>
/// An in-flight message together with its delivery state.
/// </summary>
public sealed record PendingRow(ReadModels.Message Message, DeliveryState State);
