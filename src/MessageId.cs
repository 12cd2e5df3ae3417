namespace EvraNix.Chat;

/// <summary>
/// Identifies a message; ToString() is the bare Guid, which is also its stream id.
/// </summary>
public readonly record struct MessageId(Guid Value) : IParsable<MessageId>
{
    public override string ToString() => Value.ToString();

    public static MessageId Parse(string s, IFormatProvider? provider) => new(Guid.Parse(s, provider));

    public static bool TryParse(string? s, IFormatProvider? provider, out MessageId result)
    {
        var ok = Guid.TryParse(s, provider, out var guid);
        result = new(guid);
        return ok;
    }
}
