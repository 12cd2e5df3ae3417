// Stand-in for MudBlazor.Markdown (not served here): the MudMarkdown component and its props, rendering
// through Markdig, which is served.
using Markdig;
using Markdig.Renderers;
using Markdig.Syntax;
using Markdig.Syntax.Inlines;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace MudBlazor;

public class MudMarkdownLinkProps
{
    /// <summary>Gives the URL that a link or image is rendered with.</summary>
    public Func<LinkInline, string?>? OverrideUrl { get; set; }
}

public class MudMarkdownProps
{
    public MudMarkdownLinkProps Link { get; } = new();
}

/// <summary>Renders <see cref="Value"/> to HTML with the given pipeline, every link's and image's URL put through <c>Props.Link.OverrideUrl</c>.</summary>
public class MudMarkdown : ComponentBase
{
    [Parameter] public string? Value { get; set; }
    [Parameter] public MarkdownPipeline? MarkdownPipeline { get; set; }
    [Parameter] public MudMarkdownProps? Props { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var pipeline = MarkdownPipeline ?? new MarkdownPipelineBuilder().Build();
        var document = Markdown.Parse(Value ?? string.Empty, pipeline);
        if (Props?.Link.OverrideUrl is { } overrideUrl)
            foreach (var link in document.Descendants<LinkInline>())
                link.Url = overrideUrl(link) ?? string.Empty;

        var html = new StringWriter();
        var renderer = new HtmlRenderer(html);
        pipeline.Setup(renderer);
        renderer.Render(document);
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "mud-markdown-body");
        builder.AddMarkupContent(2, html.ToString());
        builder.CloseElement();
    }
}
