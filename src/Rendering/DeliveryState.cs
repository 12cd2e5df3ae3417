namespace EvraNix.Chat.Rendering;

/// <summary>
/// Client-side outbound delivery state of a message: sending, acked or failed.
/// </summary>
public sealed class DeliveryState
{
    public static readonly DeliveryState Sending = new("sending");
    public static readonly DeliveryState Acked = new("acked");
    public static readonly DeliveryState Failed = new("failed");

    /// <summary>
    /// The constructor is private, so the three fields are the only instances and GroupsNormally
    /// can compare by reference.
    /// </summary>
    private DeliveryState(string token)
    {
        Token = token;
    }

    /// <summary>Stable wire/CSS token (lowercase).</summary>
    public string Token { get; }

    /// <summary>Sending and Acked group normally; Failed does not.</summary>
    public bool GroupsNormally => this == Sending || this == Acked;

    public override string ToString() => Token;

    /// <summary>
    /// Order follows declaration: Sending, Acked, Failed.
    /// </summary>
    public static IReadOnlyList<DeliveryState> All { get; } = [Sending, Acked, Failed];
}
