namespace EvraNix.Chat;

/// <summary>
/// Identifies a participant; ToString() is the bare Guid, which is also its stream id.
/// </summary>
public readonly record struct ParticipantId(Guid Value) : IParsable<ParticipantId>
{
    public override string ToString() => Value.ToString();

    public static ParticipantId Parse(string s, IFormatProvider? provider) => new(Guid.Parse(s, provider));

    public static bool TryParse(string? s, IFormatProvider? provider, out ParticipantId result)
    {
        var ok = Guid.TryParse(s, provider, out var guid);
        result = new(guid);
        return ok;
    }
}
