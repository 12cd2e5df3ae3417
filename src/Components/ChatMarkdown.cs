using Markdig;
using Markdig.Extensions.AutoLinks;
using Markdig.Extensions.EmphasisExtras;
using Markdig.Syntax.Inlines;
using MudBlazor;
using System.Linq;

namespace EvraNix.Chat.Components;

/// <summary>
/// The one way message bodies become markup. User and agent text has no business carrying markup — there is
/// no raw html here, no link target it can't host, and the autolink pass turns a pasted url into something
/// clickable instead of leaving it as plain text.
/// </summary>
public static class ChatMarkdown
{
    /// <summary>
    /// The pipeline every chat message goes through.
    /// </summary>
    public static readonly MarkdownPipeline Pipeline = new MarkdownPipelineBuilder()
        .UseEmphasisExtras()    // ~~strikethrough~~, ==highlight==, sub/sup
        .UsePipeTables()
        .UseListExtras()
        .UseTaskLists()         // task checkboxes — rendered disabled, you can't toggle a conversation
        .UseAutoLinks()
        .DisableHtml()          // no tag may survive onto the page
        .Build();

    /// <summary>
    /// Routes every link and image URL through SafeUrl, and a rejected URL is replaced by an empty
    /// string.
    /// </summary>
    public static readonly MudMarkdownProps Props = CreateProps();

    private static MudMarkdownProps CreateProps() => new()
    {
        Link = { OverrideUrl = SafeUrl },
    };

    /// <summary>
    /// Every url that can land in an <c>href</c> got here. There is deliberately no <c>javascript:</c> in the
    /// accepted scheme list — that one scheme is the entire reason this gate exists.
    /// Images are stricter again: an image URL may never carry a scheme, a host, a protocol-relative path,
    /// or a percent-encoded variant of any of those. Bare relative paths (<c>images/foo.png</c>) remain allowed.
    /// </summary>
    public static string SafeUrl(LinkInline link) =>
        (link.IsImage ? IsAllowedImageUrl(link.Url) : IsAllowedUrl(link.Url)) ? link.Url : string.Empty;

    /// <summary>Relative paths only. No scheme, no host, no protocol-relative path, no encoded variant.</summary>
    public static bool IsAllowedImageUrl(string? url)
    {
        // Empty or whitespace-only URLs are rejected, so they render with an empty target.
        if (string.IsNullOrWhiteSpace(url)) return false;

        var trimmed = url.Trim();
        // Any scheme is refused for images, including http and https.
        return !HasScheme(trimmed) && !IsProtocolRelative(trimmed);
    }

    public static bool IsAllowedUrl(string? url)
    {
        if (string.IsNullOrWhiteSpace(url)) return false;

        var trimmed = url.Trim();
        if (!HasScheme(trimmed))
            return !IsProtocolRelative(trimmed); // relative paths stay relative; `//evil.com/` does not

        // Whitespace and control characters are stripped before comparing, so "Java Script:" still
        // reads as javascript and is refused. "HTTPS:" is accepted.
        var scheme = new string(trimmed[..trimmed.IndexOf(':')].Where(c => !char.IsWhiteSpace(c) && !char.IsControl(c)).ToArray()).ToLowerInvariant();
        return scheme is "http" or "https" or "mailto";
    }

    private static bool HasScheme(string trimmed)
    {
        // A colon counts as a scheme only if it is not the first character and comes before any
        // '/', '?' or '#'. So "a/b:c" and ":x" are treated as relative, while "mailto:x" has a
        // scheme.
        int colon = trimmed.IndexOf(':');
        int firstSeparator = trimmed.IndexOfAny(['/', '?', '#']);
        return colon > 0 && (firstSeparator < 0 || colon < firstSeparator);
    }

    /// <summary>
    /// A leading <c>//</c>, including its percent-encoded forms (<c>%2F%2F</c>, <c>%5C%5C</c> and mixtures
    /// such as <c>%2F/</c>, <c>/%2F</c>, <c>%5C/</c>, <c>/%5C</c>), is protocol-relative. A single <c>/</c> is
    /// allowed; two slashes name another host. Control characters and whitespace are ignored so
    /// <c>" / /"</c> cannot smuggle one through.
    /// </summary>
    internal static bool IsProtocolRelative(string url)
    {
        // Stripping runs before decoding, so " / /" compacts to "//".
        var compact = new string(url.Where(c => !char.IsWhiteSpace(c) && !char.IsControl(c)).ToArray());
        // Only %2F and %5C are decoded, both to '/', so "%5C/" and "/%2F" both become "//".
        var decoded = compact
            .Replace("%2F", "/", StringComparison.OrdinalIgnoreCase)
            .Replace("%5C", "/", StringComparison.OrdinalIgnoreCase);
        return decoded.Replace('\\', '/').StartsWith("//", StringComparison.Ordinal);
    }
}
