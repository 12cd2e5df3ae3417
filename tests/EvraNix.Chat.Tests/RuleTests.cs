/*
 * Unit tests for the time-zone conversion helpers, the string-to-Guid extension and Truncate,
 * using a fixed +2h custom zone.
 */
using EvraNix.Chat.Extensions;
using EvraNix.Chat.Rendering;

namespace EvraNix.Chat.Tests;

public class RuleTests
{
    /// <summary>
    /// A custom zone with a fixed +2h offset and no daylight rules, so the expected clock times do
    /// not depend on the date.
    /// </summary>
    private static readonly TimeZoneInfo PlusTwo = TimeZoneInfo.CreateCustomTimeZone("plus2", TimeSpan.FromHours(2), "plus2", "plus2");

    [Fact]
    public void ChatTime_reads_unspecified_as_utc_and_converts_local_and_utc_into_the_zone()
    {
        // Unspecified is read as UTC: 23:30 plus 2h gives 01:30 on the next day, 2 March.
        var unspecified = new DateTime(2026, 3, 1, 23, 30, 0, DateTimeKind.Unspecified);
        Assert.Equal("01:30", ChatTime.TimeOfDay(unspecified, PlusTwo));
        Assert.Equal(new DateOnly(2026, 3, 2), ChatTime.LocalDateOf(unspecified, PlusTwo));
        Assert.Equal(DateTimeKind.Utc, ChatTime.AsUtc(unspecified).Kind);

        var utc = new DateTime(2026, 3, 1, 9, 0, 0, DateTimeKind.Utc);
        Assert.Equal("11:00", ChatTime.TimeOfDay(utc, PlusTwo));
        // A Local-kind value for the same instant must land on the same 11:00, so the conversion
        // goes by the instant, not the Kind.
        Assert.Equal("11:00", ChatTime.TimeOfDay(utc.ToLocalTime(), PlusTwo));
        Assert.Throws<ArgumentNullException>(() => ChatTime.InZone(utc, null!));
    }

    [Fact]
    public void ToGuid_is_the_same_for_equal_text_and_differs_for_other_text()
    {
        Assert.Equal("support".ToGuid(), "support".ToGuid());
        // ToGuid must give the same value for equal text and a different one when only the case
        // differs.
        Assert.NotEqual("support".ToGuid(), "Support".ToGuid());
    }

    [Fact]
    public void Truncate_keeps_short_text_and_cuts_long_text_with_an_ellipsis()
    {
        // Text longer than the limit keeps 3 characters and gets "..." appended, so the result is
        // 6 long; text of exactly 3 is kept as it is, and null stays null.
        Assert.Equal("abc...", "abcdef".Truncate(3));
        Assert.Equal("abc", "abc".Truncate(3));
        Assert.Null(((string?)null).Truncate(3));
    }
}
