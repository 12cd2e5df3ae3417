/*
 * bUnit tests for the chat components, each run against a complete chat module. The constructor
 * registers two participants and a channel through the command bus. JS interop runs in loose mode,
 * with the chat-panel module's enterSends and loadDraft calls given preset results. Send pushes a
 * message through the bus and returns the newest Message from ChannelReadModel. BoxRenderer
 * dispatches events the way a browser does and records every value attribute written back.
 */
using Bunit;
using EvraNix.Chat.Commands;
using EvraNix.Chat.Components;
using EvraNix.Chat.ReadModels;
using EvraNix.Chat.Rendering;
using MicroPlumberd;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.RenderTree;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using MudBlazor.Services;

namespace EvraNix.Chat.Tests;

public class ComponentTests : BunitContext, IAsyncLifetime
{
    /// <summary>
    /// Records the module's notifications, so tests can check e-mail alongside the rendered output.
    /// </summary>
    private readonly RecordingEmail _email = new();
    private readonly BunitJSModuleInterop _module;
    /// <summary>
    /// These ids are static and shared by all tests. Each test instance builds its own services, so
    /// data does not carry from one test to another.
    /// </summary>
    private static readonly WorkspaceId Workspace = new(Guid.NewGuid());
    private static readonly ChannelId Channel = new(Guid.NewGuid());
    private static readonly ParticipantId Ada = new(Guid.NewGuid());
    private static readonly ParticipantId Bob = new(Guid.NewGuid());

    public ComponentTests()
    {
        Services.AddChatModule(_email).AddMudServices();
        // Loose mode lets JS calls without a setup return defaults instead of failing the test.
        JSInterop.Mode = JSRuntimeMode.Loose;
        _module = JSInterop.SetupModule("./_content/EvraNix.Chat/chat-panel.js");
        _module.Setup<bool>("enterSends").SetResult(true);
        // This rule matches every argument, so any draft key loads as empty unless a test adds its
        // own rule.
        _module.Setup<string?>("loadDraft", _ => true).SetResult("");
        var bus = Services.GetRequiredService<ICommandBus>();
        // The constructor cannot await, so each send blocks. Appends reach their handlers before
        // returning, so what the handlers record is in place when a test starts.
        bus.SendAsync(Ada, new RegisterParticipant { Name = "Ada Lovelace", Email = "ada@example.org" }).GetAwaiter().GetResult();
        // The second participant has no e-mail address.
        bus.SendAsync(Bob, new RegisterParticipant { Name = "Bob Stone" }).GetAwaiter().GetResult();
        bus.SendAsync(Channel, new DefineChannel { WorkspaceId = Workspace, Name = "General" }).GetAwaiter().GetResult();
    }

    // MudBlazor's services dispose only asynchronously.
    Task IAsyncLifetime.InitializeAsync() => Task.CompletedTask;
    /// <summary>
    /// Hands xUnit's end-of-test cleanup to the context's asynchronous dispose.
    /// </summary>
    Task IAsyncLifetime.DisposeAsync() => DisposeAsync().AsTask();

    private Message Send(ParticipantId sender, string text)
    {
        Services.GetRequiredService<ICommandBus>().SendAsync(Channel, new SendMessage { SenderId = sender, Content = text }).GetAwaiter().GetResult();
        // The sent message is the channel's last one, because each send completes before the next.
        // The channel must exist, as the constructor ensures.
        return Services.GetRequiredService<ChannelReadModel>().GetById(Channel)!.Messages[^1];
    }

    private static KeyboardEventArgs Key(string key, bool shift = false) => new() { Key = key, ShiftKey = shift };

    [Fact]
    public void ChatWidget_sends_through_the_bus_and_lists_the_message()
    {
        var cut = Render<ChatWidget>(ps => ps.Add(p => p.ChannelId, Channel).Add(p => p.SenderId, Ada));
        Assert.Empty(cut.FindAll("[data-chat-message]"));

        cut.Find("textarea").Input("hello **there**");
        // Enter without Shift sends, because enterSends was preset to true.
        cut.Find("textarea").KeyDown(Key("Enter"));

        // WaitForAssertion retries until the re-render caused by the new message has arrived.
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll("[data-chat-message]")));
        Assert.Equal("Ada Lovelace", cut.Find("[data-chat-sender]").TextContent);
        Assert.Contains("<strong>there</strong>", cut.Find("[data-chat-body]").InnerHtml);
        // The e-mail service gets the text exactly as typed, Markdown markers included, while the
        // body shows it rendered.
        Assert.Equal([(Channel, "hello **there**", Ada)], _email.Sent);
    }

    [Fact]
    public void ChatInput_sends_on_Enter_only_and_cancels_on_Escape()
    {
        var sent = new List<string>();
        var cancelled = 0;
        var cut = Render<ChatInput>(ps => ps
            .Add(p => p.OnSend, (string s) => sent.Add(s))
            .Add(p => p.OnCancel, () => cancelled++));
        var box = cut.Find("textarea");
        Assert.True(box.HasAttribute("data-chat-enter-sends"));

        box.Input("first line");
        // Shift+Enter does not send.
        box.KeyDown(Key("Enter", shift: true));
        Assert.Empty(sent);

        box.KeyDown(Key("Enter"));
        Assert.Equal(["first line"], sent);
        // After a send the box value is empty.
        Assert.Equal("", cut.Find("textarea").GetAttribute("value"));

        cut.Find("textarea").Input("   ");
        // Whitespace-only text is not sent, so the list still holds one entry.
        cut.Find("textarea").KeyDown(Key("Enter"));
        Assert.Single(sent);

        cut.Find("textarea").KeyDown(Key("Escape"));
        Assert.Equal(1, cancelled);

        // With EnterSends off, Enter no longer sends, and the attribute that flags Enter-to-send
        // is gone.
        cut.Render(ps => ps.Add(p => p.EnterSends, false));
        cut.Find("textarea").Input("no send");
        cut.Find("textarea").KeyDown(Key("Enter"));
        Assert.Single(sent);
        Assert.False(cut.Find("textarea").HasAttribute("data-chat-enter-sends"));
    }

    [Fact]
    public async Task ChatInput_never_writes_back_what_the_browser_already_holds()
    {
        // Each event carries the box as the browser held it; Enter's comes after chat-panel.js emptied the box.
        // A render that wrote any of it back would arrive late, over keys typed since.
        var sent = new List<string>();
        // This test uses its own renderer instead of bUnit's, so it can see every value attribute
        // a render batch writes.
        await using var renderer = new BoxRenderer(Services);
        var id = await renderer.RenderAsync<ChatInput>(new() { [nameof(ChatInput.OnSend)] = EventCallback.Factory.Create<string>(this, sent.Add) });

        await renderer.DispatchAsync(id, "oninput", "hi", new ChangeEventArgs { Value = "hi" });
        // The keydown carries an empty box, as after the script cleared it, while the input event
        // before it carried the typed text.
        await renderer.DispatchAsync(id, "onkeydown", "", Key("Enter"));

        Assert.Equal(["hi"], sent);
        // No batch set the value attribute, neither after typing nor after sending.
        Assert.Empty(renderer.ValueWrites);
    }

    [Fact]
    public void ChatInput_loads_a_draft_once_per_key_saves_on_input_and_clears_on_send()
    {
        // Adds a stored draft for key b.
        _module.Setup<string?>("loadDraft", i => (string?)i.Arguments[0] == "b").SetResult("stored for b");
        var cut = Render<ChatInput>(ps => ps.Add(p => p.DraftKey, "a").Add(p => p.OnSend, (string _) => { }));
        // Re-rendering with the same key must not load the draft again.
        cut.Render(ps => ps.Add(p => p.DraftKey, "a"));
        Assert.Single(_module.Invocations["loadDraft"]);

        cut.Find("textarea").Input("typed");
        // Each input saves the draft under the current key, with the typed text.
        Assert.Equal(["a", "typed"], _module.VerifyInvoke("saveDraft").Arguments);
        cut.Find("textarea").KeyDown(Key("Enter"));
        // Sending clears the draft stored under the current key.
        Assert.Equal(["a"], _module.VerifyInvoke("clearDraft").Arguments);

        // A new key loads once more and puts that key's draft into the box.
        cut.Render(ps => ps.Add(p => p.DraftKey, "b"));
        Assert.Equal(2, _module.Invocations["loadDraft"].Count);
        Assert.Equal("stored for b", cut.Find("textarea").GetAttribute("value"));
    }

    [Fact]
    public void ChatMessageView_marks_own_rows_and_shows_others_initials_or_the_unknown_label()
    {
        var fromAda = Send(Ada, "mine");
        var own = Render<ChatMessageView>(ps => ps.Add(p => p.Message, fromAda).Add(p => p.SenderId, Ada));
        // Rows sent by the viewing participant are flagged as own and show the role chip instead
        // of initials.
        Assert.Equal("true", own.Find("[data-chat-message]").GetAttribute("data-chat-own"));
        Assert.Equal("role", own.Find("[data-chat-chip]").GetAttribute("data-chat-chip"));

        var other = Render<ChatMessageView>(ps => ps.Add(p => p.Message, fromAda).Add(p => p.SenderId, Bob));
        // Another viewer sees two initials, taken from the first and last words of the sender's
        // registered name as ChatInitials.From gives them.
        Assert.Equal("AL", other.Find("[data-chat-chip=initials]").TextContent);
        Assert.Equal("Ada Lovelace", other.Find("[data-chat-sender]").TextContent);

        // A sender who was never registered shows as Unknown with the role chip.
        var stranger = Render<ChatMessageView>(ps => ps.Add(p => p.Message, Send(new ParticipantId(Guid.NewGuid()), "?")).Add(p => p.SenderId, Ada));
        Assert.Equal("Unknown", stranger.Find("[data-chat-sender]").TextContent);
        Assert.Equal("role", stranger.Find("[data-chat-chip]").GetAttribute("data-chat-chip"));
    }

    [Fact]
    public void ChatMessageView_offers_Retry_for_a_failed_message()
    {
        var retried = 0;
        var cut = Render<ChatMessageView>(ps => ps
            .Add(p => p.Message, Send(Ada, "lost"))
            .Add(p => p.SenderId, Ada)
            .Add(p => p.DeliveryState, DeliveryState.Failed)
            .Add(p => p.OnRetry, () => retried++));

        // A failed delivery shows a notice, and its Retry button calls OnRetry once per click.
        Assert.Contains("Not delivered", cut.Find("[data-chat-delivery=failed]").TextContent);
        cut.Find("[data-chat-retry]").Click();
        Assert.Equal(1, retried);
    }

    [Fact]
    public void ConversationList_previews_the_last_message_and_reports_the_selection()
    {
        Send(Bob, "first");
        // A 60-character message. The preview must show 50 x's followed by three dots and never a
        // run of 51.
        Send(Bob, new string('x', 60));
        ChannelId selected = default;
        var cut = Render<ConversationList>(ps => ps
            .Add(p => p.WorkspaceId, Workspace)
            .Add(p => p.SelectedChannelIdChanged, (ChannelId id) => selected = id));

        // The workspace has a single channel, so the first list item is that channel.
        var item = cut.Find(".mud-list-item");
        Assert.Contains("General", item.TextContent);
        Assert.Contains(new string('x', 50) + "...", item.TextContent);
        Assert.DoesNotContain(new string('x', 51), item.TextContent);

        item.Click();
        // Clicking the item reports the channel's id through SelectedChannelIdChanged.
        Assert.Equal(Channel, selected);
    }
}

/// <summary>Renders as a browser's renderer would, recording each value that a render batch writes into an element.</summary>
internal sealed class BoxRenderer(IServiceProvider services) : Renderer(services, NullLoggerFactory.Instance)
{
    /// <summary>
    /// Every value attribute that any batch set, in order. An empty list means nothing was written
    /// into the box.
    /// </summary>
    public List<object?> ValueWrites { get; } = new();
    public override Dispatcher Dispatcher { get; } = Dispatcher.CreateDefault();

    /// <summary>
    /// Rethrows so that a component failure fails the test.
    /// </summary>
    protected override void HandleException(Exception exception) => throw exception;

    protected override Task UpdateDisplayAsync(in RenderBatch batch)
    {
        // Scans each updated component's edits for SetAttribute edits whose reference frame is the
        // value attribute. Each edit's frame index points into ReferenceFrames.
        for (var i = 0; i < batch.UpdatedComponents.Count; i++)
            foreach (var edit in batch.UpdatedComponents.Array[i].Edits)
                if (edit.Type == RenderTreeEditType.SetAttribute && batch.ReferenceFrames.Array[edit.ReferenceFrameIndex].AttributeName == "value")
                    ValueWrites.Add(batch.ReferenceFrames.Array[edit.ReferenceFrameIndex].AttributeValue);
        return Task.CompletedTask;
    }

    public Task<int> RenderAsync<T>(Dictionary<string, object?> parameters) where T : IComponent => Dispatcher.InvokeAsync(async () =>
    {
        // Creates the component, registers it as a root and renders it once, returning the id that
        // later dispatches need.
        var id = AssignRootComponentId(InstantiateComponent(typeof(T)));
        await RenderRootComponentAsync(id, ParameterView.FromDictionary(parameters));
        return id;
    });

    /// <summary>Raises the component's own handler for the event, with the box's value as the browser sends it.</summary>
    public Task DispatchAsync(int componentId, string eventName, string boxValue, EventArgs args) => Dispatcher.InvokeAsync(() =>
    {
        var frames = GetCurrentRenderTreeFrames(componentId);
        // Takes the first attribute frame named after the event, such as onkeydown, from the
        // component's current tree. Its handler id is what a browser event would carry, and First
        // throws when the component has no such handler.
        var handler = frames.Array.Take(frames.Count).First(f => f.FrameType == RenderTreeFrameType.Attribute && f.AttributeName == eventName);
        // FieldValue lets the renderer set its copy of the element's value to what the browser
        // holds before the handler runs.
        return DispatchEventAsync(handler.AttributeEventHandlerId, new EventFieldInfo { ComponentId = componentId, FieldValue = boxValue }, args);
    });
}
