using System.Globalization;

namespace EvraNix.Chat.Rendering;

/// <summary>
/// Timezone-aware time formatting for chat message bubbles. Normalizes any caller-supplied
/// <see cref="DateTime"/> to UTC (treats it as UTC when <see cref="DateTime.Kind"/> is
/// <see cref="DateTimeKind.Unspecified"/>) and converts to the supplied
/// <see cref="TimeZoneInfo"/>, before producing the locale-free text the bubble displays.
/// </summary>
/// <remarks>
/// Single source of truth for both rendering (<c>ChatMessageList.razor</c>) and any future
/// formatting helpers — keeping conversion logic out of the component lets the unit tests run
/// the exact same code path the UI uses, and avoids the trap of bubbles implicitly rendering
/// in the browser's local zone.
/// </remarks>
public static class ChatTime
{
    /// <summary>
    /// Coerces <paramref name="t"/> to UTC. Local DateTimes are converted via
    /// <see cref="DateTime.ToUniversalTime"/>; Unspecified is stamped as UTC; Utc passes through.
    /// </summary>
    public static DateTime AsUtc(DateTime t)
    {
        // Utc values return unchanged.
        if (t.Kind == DateTimeKind.Utc) return t;
        // Local goes through ToUniversalTime; Unspecified keeps its ticks and is only relabelled
        // Utc, so 09:00 Unspecified is read as 09:00 UTC. SpecifyKind is still needed on the Local
        // branch so the result's Kind is always Utc.
        return DateTime.SpecifyKind(t.Kind == DateTimeKind.Local ? t.ToUniversalTime() : t, DateTimeKind.Utc);
    }

    /// <summary>Projects <paramref name="sentAt"/> into <paramref name="tz"/>.</summary>
    public static DateTime InZone(DateTime sentAt, TimeZoneInfo tz)
    {
        ArgumentNullException.ThrowIfNull(tz);
        // ConvertTimeFromUtc rejects a Local-kind input whose zone is not Local, so the value must
        // be normalized first. Example: 23:30 UTC in a UTC+2 zone gives 01:30 the next day, which
        // also moves LocalDateOf forward a day.
        return TimeZoneInfo.ConvertTimeFromUtc(AsUtc(sentAt), tz);
    }

    /// <summary>
    /// Formats <paramref name="sentAt"/> as <c>HH:mm</c> in <paramref name="tz"/>. Always 24-hour
    /// for now — keeps bubble width predictable across locales and matches the design system's
    /// developer-tool aesthetic. Formats as culture-invariant.
    /// </summary>
    public static string TimeOfDay(DateTime sentAt, TimeZoneInfo tz)
        => InZone(sentAt, tz).ToString("HH:mm", CultureInfo.InvariantCulture);

    /// <summary>Returns the calendar date of <paramref name="sentAt"/> <em>in</em> timezone <paramref name="tz"/>.</summary>
    public static DateOnly LocalDateOf(DateTime sentAt, TimeZoneInfo tz)
        => DateOnly.FromDateTime(InZone(sentAt, tz));
}
