using EvraNix.Chat;
using EvraNix.Chat.Extensions;

namespace EvraNix.ChatComposer;

public static class MarkdownExtensions
{
    /// <summary>
    /// Cuts the message text as <see cref="StringExtensions.Truncate"/> does.
    /// </summary>
    public static string Truncate(this Markdown value, int maxLength) => ((string)value).Truncate(maxLength);
}
