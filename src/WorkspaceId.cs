namespace EvraNix.Chat;

/// <summary>
/// Identifies a workspace; ToString() is the bare Guid, which is also its stream id.
/// </summary>
public readonly record struct WorkspaceId(Guid Value) : IParsable<WorkspaceId>
{
    public override string ToString() => Value.ToString();

    public static WorkspaceId Parse(string s, IFormatProvider? provider) => new(Guid.Parse(s, provider));

    public static bool TryParse(string? s, IFormatProvider? provider, out WorkspaceId result)
    {
        var ok = Guid.TryParse(s, provider, out var guid);
        result = new(guid);
        return ok;
    }
}
