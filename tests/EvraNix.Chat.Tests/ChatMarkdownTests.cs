/*
 * Checks the URL rules for links and images in chat messages by calling ChatMarkdown's static
 * checks directly on sample URLs.
 */
using EvraNix.Chat.Components;
using Markdig.Syntax.Inlines;

namespace EvraNix.Chat.Tests;

public class ChatMarkdownTests
{
    [Fact]
    public void Links_keep_web_and_mail_schemes_and_relative_paths_and_lose_any_other_scheme()
    {
        // These are allowed: http and https in any letter case, mailto, relative paths, fragments,
        // and a colon after a slash, which is not a scheme.
        Assert.All(["https://example.org", "HTTP://example.org", "mailto:ada@example.org", "docs/a.md", "/a", "a/b:c", "#top"],
            url => Assert.True(ChatMarkdown.IsAllowedUrl(url), url));
        // Refused forms include a scheme with a leading space, mixed case or an embedded tab, plus
        // empty and blank strings.
        Assert.All(["javascript:alert(1)", " JavaScript:alert(1)", "java\tscript:alert(1)", "data:text/html,x", "vbscript:x", "", "  "],
            url => Assert.False(ChatMarkdown.IsAllowedUrl(url), url));
    }

    [Fact]
    public void Protocol_relative_urls_are_refused_in_plain_encoded_and_spaced_forms()
    {
        // Each sample points at another host without a scheme, whether percent-encoded, written
        // with backslashes or split by spaces.
        Assert.All(["//evil.example/", "%2F%2Fevil.example", "%2f/evil", "/%5Cevil", "\\\\evil", " / /evil"],
            url => Assert.False(ChatMarkdown.IsAllowedUrl(url), url));
    }

    [Fact]
    public void Images_take_relative_paths_only()
    {
        // Images accept relative paths only, so absolute web URLs that links accept are refused
        // here.
        Assert.True(ChatMarkdown.IsAllowedImageUrl("images/a.png"));
        Assert.True(ChatMarkdown.IsAllowedImageUrl("/images/a.png"));
        Assert.All(["https://example.org/a.png", "//cdn.example/a.png", "%2F%2Fcdn.example/a.png", "data:image/png;base64,x", ""],
            url => Assert.False(ChatMarkdown.IsAllowedImageUrl(url), url));
    }

    [Fact]
    public void SafeUrl_empties_a_refused_url_and_applies_the_image_rule_to_images()
    {
        // SafeUrl returns an allowed URL unchanged and an empty string when the link rule or, for
        // images, the image rule refuses it.
        Assert.Equal("https://example.org/a.png", ChatMarkdown.SafeUrl(new LinkInline("https://example.org/a.png", "")));
        Assert.Equal("", ChatMarkdown.SafeUrl(new LinkInline("https://example.org/a.png", "") { IsImage = true }));
        Assert.Equal("", ChatMarkdown.SafeUrl(new LinkInline("javascript:alert(1)", "")));
    }
}
