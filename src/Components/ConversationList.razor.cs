/*
 * Renders a single-select list of a workspace's channels. Each row shows the channel name, a
 * preview of its latest message when it has one, and an optional caller-supplied template on the
 * right. The rows come from the injected read model and are passed to ObservableForEach with Track
 * set. The highlighted channel is looked up from the bound id whenever parameters arrive. A click
 * updates the local selection and the id, then raises SelectedChannelIdChanged so a parent can
 * two-way bind the id.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using EvraNix.Chat.ReadModels;
using EvraNix.Observable.Blazor;
using MudBlazor;
using EvraNix.ChatComposer;

namespace EvraNix.Chat.Components;

public class ConversationList : ComponentBase
{
    [Parameter] public required WorkspaceId WorkspaceId { get; set; }
    [Parameter] public ChannelId SelectedChannelId { get; set; }
    [Parameter] public EventCallback<ChannelId> SelectedChannelIdChanged { get; set; }
    [Parameter] public RenderFragment<ChannelModel>? ItemTemplate { get; set; }

    /// <summary>
    /// This getter queries the read model on every access, so each render fetches the channels for
    /// the current WorkspaceId.
    /// </summary>
    private IReadOnlyList<ChannelModel> Channels => ChannelReadModel.GetByWorkspaceId(this.WorkspaceId);
    private ChannelModel _selectedChannel;
    protected override void OnParametersSet()
    {
        // A default id means nothing is bound. In that case the previous selection is kept rather
        // than cleared, so resetting the id from the parent leaves the last row highlighted.
        if (SelectedChannelId != default)
        {
            _selectedChannel = ChannelReadModel.GetById(SelectedChannelId);
        }
    }
    [Inject] private ChannelReadModel ChannelReadModel { get; set; }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // Sequence numbers stay fixed per source position so the renderer can match frames between
        // renders. The conditional blocks use their own numbers, so skipping them shifts nothing
        // else.
        builder.OpenComponent<MudList<ChannelModel>>(0);
        builder.AddComponentParameter(1, "SelectionMode", SelectionMode.SingleSelection);
        builder.AddComponentParameter(2, "SelectedValue", _selectedChannel);
        // This handler changes only the local field and does not notify the parent. The bound id
        // is updated by OnChannelClick.
        builder.AddComponentParameter(3, "SelectedValueChanged",
            EventCallback.Factory.Create<ChannelModel>(this, (ChannelModel value) => _selectedChannel = value));
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(listBuilder =>
        {
            listBuilder.OpenComponent<ObservableForEach<ChannelModel>>(5);
            listBuilder.AddComponentParameter(6, "ItemSource", Channels);
            listBuilder.AddComponentParameter(7, "Track", true);
            listBuilder.AddComponentParameter(8, "ItemTemplate", (RenderFragment<ChannelModel>)(channel => itemBuilder =>
            {
                itemBuilder.OpenComponent<MudListItem<ChannelModel>>(9);
                itemBuilder.AddComponentParameter(10, "Value", channel);
                itemBuilder.AddComponentParameter(11, "OnClick",
                    EventCallback.Factory.Create<MouseEventArgs>(this, () => OnChannelClick(channel)));
                itemBuilder.AddAttribute(12, "ChildContent", (RenderFragment)(contentBuilder =>
                {
                    contentBuilder.OpenElement(13, "div");
                    contentBuilder.AddAttribute(14, "style", "display: flex; align-items: center; width: 100%;");
                    contentBuilder.OpenElement(15, "div");
                    contentBuilder.AddAttribute(16, "style", "flex: 1; min-width: 0;");
                    contentBuilder.OpenComponent<MudText>(17);
                    contentBuilder.AddComponentParameter(18, "Typo", Typo.body1);
                    contentBuilder.AddAttribute(19, "ChildContent", (RenderFragment)(textBuilder =>
                    {
                        textBuilder.AddContent(20, channel.Name);
                    }));
                    contentBuilder.CloseComponent();
                    // Channels without messages skip the preview, so Last() below never runs on an
                    // empty sequence.
                    if (channel.Messages.Any())
                    {
                        contentBuilder.OpenComponent<MudText>(21);
                        contentBuilder.AddComponentParameter(22, "Typo", Typo.caption);
                        contentBuilder.AddComponentParameter(23, "Color", Color.Secondary);
                        contentBuilder.AddComponentParameter(24, "Style", "white-space: nowrap; overflow: hidden; text-overflow: ellipsis;");
                        contentBuilder.AddAttribute(25, "ChildContent", (RenderFragment)(textBuilder =>
                        {
                            textBuilder.AddContent(26, channel.Messages.Last().Content.Truncate(50));
                        }));
                        contentBuilder.CloseComponent();
                    }
                    // This closes the flex: 1 text column. Its min-width: 0 lets it shrink below
                    // its content width, which the preview's ellipsis relies on.
                    contentBuilder.CloseElement();
                    // The template gets the same channel and sits in a fixed-size column after the
                    // text.
                    if (ItemTemplate != null)
                    {
                        contentBuilder.OpenElement(27, "div");
                        contentBuilder.AddAttribute(28, "style", "flex: 0 0 auto; margin-left: 8px;");
                        contentBuilder.AddContent(29, ItemTemplate(channel));
                        contentBuilder.CloseElement();
                    }
                    contentBuilder.CloseElement();
                }));
                itemBuilder.CloseComponent();
            }));
            listBuilder.CloseComponent();
        }));
        builder.CloseComponent();
    }

    /// <summary>
    /// The field and parameter are set before the callback so the next render already shows the new
    /// selection. A later parameter set with a different id overrides it through OnParametersSet.
    /// </summary>
    private async Task OnChannelClick(ChannelModel channel)
    {
        _selectedChannel = channel;
        this.SelectedChannelId = channel.Id;
        await this.SelectedChannelIdChanged.InvokeAsync(channel.Id);
    }

}
