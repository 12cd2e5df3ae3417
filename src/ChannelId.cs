namespace EvraNix.Chat;

/// <summary>
/// Identifies a channel; ToString() is the bare Guid, which is also its stream id.
/// </summary>
public readonly record struct ChannelId(Guid Value) : IParsable<ChannelId>
{
    public override string ToString() => Value.ToString();

    public static ChannelId Parse(string s, IFormatProvider? provider) => new(Guid.Parse(s, provider));

    public static bool TryParse(string? s, IFormatProvider? provider, out ChannelId result)
    {
        var ok = Guid.TryParse(s, provider, out var guid);
        result = new(guid);
        return ok;
    }
}
