namespace EvraNix.Chat;

/// <summary>
/// Message text in Markdown; converts from and to string.
/// </summary>
public readonly record struct Markdown(string Value)
{
    public override string ToString() => Value ?? string.Empty;

    public static implicit operator Markdown(string value) => new(value);
    public static implicit operator string(Markdown markdown) => markdown.ToString();
}
