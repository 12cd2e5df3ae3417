namespace EvraNix.Chat.Rendering;

public static class ChatInitials
{
    /// <summary>
    /// Up to two upper-case initials from a name ("Ada Lovelace" gives "AL") or from the local part of
    /// an e-mail address ("ada.lovelace@x.org" gives "AL"); <paramref name="fallback"/>, else empty,
    /// when there are none.
    /// </summary>
    public static string From(string? name, string? fallback)
    {
        var text = name?.Trim() ?? string.Empty;
        var at = text.IndexOf('@');
        if (at >= 0) text = text[..at];
        var words = text
            .Split([' ', '.', '_', '-', '+'], StringSplitOptions.RemoveEmptyEntries)
            .Select(w => w.FirstOrDefault(char.IsLetterOrDigit))
            .Where(c => c != default)
            .ToList();
        if (words.Count == 0) return fallback ?? string.Empty;
        var initials = words.Count == 1 ? $"{words[0]}" : $"{words[0]}{words[^1]}";
        return initials.ToUpperInvariant();
    }
}
