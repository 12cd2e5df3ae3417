/*
 * Keeps the first maxLength characters and appends "..." (up to three past the limit); null or
 * empty input returns unchanged.
 */
namespace EvraNix.Chat.Extensions;

public static class StringExtensions
{
    public static string Truncate(this string? value, int maxLength)
    {
        if (string.IsNullOrEmpty(value)) return value;
        return value.Length <= maxLength
            ? value
            : value[..maxLength] + "...";
    }
}
