using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.JSInterop;
using MudBlazor;

namespace EvraNix.Chat.Components;

/// <summary>
/// Composer that keeps the text locally and mirrors it to browser storage under DraftKey through
/// the JS module. It sends only on Enter or the send button.
/// </summary>
public class ChatInput : ComponentBase, IAsyncDisposable
{
    [Inject] private IJSRuntime JS { get; set; } = null!;
    
    private string _inputText = string.Empty;
    private ElementReference _textArea;
    private IJSObjectReference? _module;
    /// <summary>
    /// Stays true until an explicit EnterSends parameter or the browser's answer replaces it.
    /// </summary>
    private bool _enterSends = true; // browser-detected preference
    /// <summary>
    /// The DraftKey whose stored draft has already been loaded. It stops the same key from being
    /// reloaded on every render.
    /// </summary>
    private string? _loadedDraftFor;

    [Parameter] public string Placeholder { get; set; } = "Write a message…";
    [Parameter] public string KeyboardHintLabel { get; set; } = null!;
    /// <summary>Replaces the single hint once the browser's preference is known — a desktop user is told Enter sends, not "use the send button".</summary>
    [Parameter] public string? EnterSendsLabel { get; set; }
    [Parameter] public string? EnterNewLineLabel { get; set; }
    /// <summary>The model selector and what is connected.</summary>
    [Parameter] public string? FooterLabel { get; set; }
    [Parameter] public string SendLabel { get; set; } = "Send";
    [Parameter] public bool Disabled { get; set; }
    /// <summary>The draft is browser state, kept under this key.</summary>
    [Parameter] public string? DraftKey { get; set; }
    /// <summary>Enter sends / Shift+Enter for a new line. Null (the default) defers to the browser's
    /// detected behaviour; an explicit value still wins (tests pin the behaviour).</summary>
    [Parameter] public bool? EnterSends { get; set; }
    [Parameter] public EventCallback<string> OnSend { get; set; }
    [Parameter] public EventCallback OnCancel { get; set; }

    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "class", "chat-input-container");
        builder.OpenElement(2, "textarea");
        builder.AddAttribute(3, "class", "chat-input-textarea");
        builder.AddAttribute(4, "placeholder", Placeholder);
        builder.AddAttribute(5, "aria-label", Placeholder);
        builder.AddAttribute(6, "disabled", Disabled);
        builder.AddAttribute(7, "data-chat-composer");
        builder.AddAttribute(8, "rows", "1");
        builder.AddAttribute(9, "value", _inputText);
        // Both events tell the renderer what the box holds in the browser, so a later render does not write older
        // text back over keys typed since.
        builder.AddAttribute(10, "oninput", EventCallback.Factory.Create<ChangeEventArgs>(this, OnInput));
        builder.SetUpdatesAttributeName("value");
        builder.AddAttribute(11, "onkeydown", EventCallback.Factory.Create<KeyboardEventArgs>(this, OnKeyDown));
        builder.SetUpdatesAttributeName("value");
        // The browser keeps Enter's newline out of the box when this is set (chat-panel.js): a preventDefault
        // decided here, after the key went down, would come one key too late.
        builder.AddAttribute(12, "data-chat-enter-sends", _enterSends);
        builder.AddElementReferenceCapture(13, (value) => { _textArea = value; });
        builder.CloseElement();
        builder.AddMarkupContent(14, "\n\n    ");
        builder.OpenElement(15, "div");
        builder.AddAttribute(16, "class", "send-button-overlay");
        builder.OpenComponent<MudIconButton>(17);
        builder.AddComponentParameter(18, "Icon", "<path d=\"M0 0h24v24H0z\" fill=\"none\"/><path d=\"M2.01 21L23 12 2.01 3 2 10l15 2-15 2z\"/>");
        builder.AddComponentParameter(19, "Color", Color.Primary);
        builder.AddComponentParameter(20, "Size", Size.Medium);
        // Uses the same test as SendMessage, so the button is never enabled for text that would
        // not be sent.
        builder.AddComponentParameter(21, "Disabled", Disabled || string.IsNullOrWhiteSpace(_inputText));
        builder.AddComponentParameter(22, "aria-label", SendLabel);
        builder.AddComponentParameter(23, "data-chat-send", true);
        builder.AddComponentParameter(24, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, SendMessage));
        builder.CloseComponent();
        builder.CloseElement();
        builder.CloseElement();

        // Rendered only if some label is given. A missing mode-specific label falls back to
        // KeyboardHintLabel.
        if (KeyboardHintLabel != null || EnterSendsLabel != null || EnterNewLineLabel != null)
        {
            builder.OpenElement(25, "div");
            builder.AddAttribute(26, "class", "chat-input-hint");
            builder.AddAttribute(27, "data-chat-keyboard-hint", _enterSends ? "enter-sends" : "enter-newline");
            builder.OpenComponent<MudText>(28);
            builder.AddComponentParameter(29, "Typo", Typo.caption);
            builder.AddAttribute(30, "ChildContent", (RenderFragment)((textBuilder) =>
            {
                textBuilder.AddContent(31, _enterSends ? (EnterSendsLabel ?? KeyboardHintLabel) : (EnterNewLineLabel ?? KeyboardHintLabel));
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }

        if (!string.IsNullOrWhiteSpace(FooterLabel))
        {
            builder.OpenElement(32, "div");
            builder.AddAttribute(33, "class", "chat-input-footer");
            builder.AddAttribute(34, "data-chat-composer-footer");
            builder.OpenComponent<MudText>(35);
            builder.AddComponentParameter(36, "Typo", Typo.caption);
            builder.AddAttribute(37, "ChildContent", (RenderFragment)((textBuilder) =>
            {
                textBuilder.AddContent(38, FooterLabel);
            }));
            builder.CloseComponent();
            builder.CloseElement();
        }
        builder.AddMarkupContent(39, "<style>\n    .chat-input-container {\n        position: relative;\n        width: 100%;\n    }\n\n    .chat-input-textarea {\n        width: 100%;\n        /* One row at rest, grows to six, then scrolls INSIDE — it never pushes the message list off the screen. */\n        min-height: 44px;\n        max-height: 9.3rem;   /* ≈ 6 rows at 1.5 line-height */\n        field-sizing: content;\n        padding: 12px;\n        padding-right: 56px;   /* room for the send button */\n        border: 1px solid var(--mud-palette-lines-default);\n        border-radius: 4px;\n        background-color: var(--mud-palette-surface);\n        color: var(--mud-palette-text-primary);\n        font-family: inherit;\n        font-size: 0.875rem;\n        line-height: 1.5;\n        resize: none;\n        overflow-y: auto;\n        box-sizing: border-box;\n        transition: border-color 0.2s;\n    }\n\n    .chat-input-textarea:focus {\n        outline: none;\n        border-color: var(--mud-palette-primary);\n    }\n\n    .chat-input-textarea:disabled {\n        opacity: 0.6;\n        cursor: not-allowed;\n    }\n\n    .chat-input-textarea::placeholder {\n        color: var(--mud-palette-text-secondary);\n    }\n\n    .send-button-overlay {\n        position: absolute;\n        right: 8px;\n        bottom: 8px;\n        min-width: 44px;   /* touch target */\n        min-height: 44px;\n        display: flex;\n        align-items: center;\n        justify-content: center;\n    }\n\n    .chat-input-hint,\n    .chat-input-footer { margin-top: 4px; opacity: 0.8; }\n</style>");
    }

    /// <summary>
    /// Runs on every parameter update. A null value leaves the detected preference as it is.
    /// </summary>
    protected override void OnParametersSet()
    {
        // An explicit parameter overrides the browser's preference.
        if (EnterSends is { } preference)
            _enterSends = preference;
    }

    protected override async Task OnAfterRenderAsync(bool firstRender)
    {
        // JS interop is only usable after rendering, so the module is imported on the first render
        // and reused after that.
        _module ??= await JS.InvokeAsync<IJSObjectReference>("import", "./_content/EvraNix.Chat/chat-panel.js");

        if (firstRender)
        {
            // The browser is asked only once, and only without an explicit parameter. It
            // re-renders only if the answer differs from the current value.
            if (!EnterSends.HasValue)
            {
                // Behaviour detection: ask the browser.
                var detected = await _module.InvokeAsync<bool>("enterSends");
                if (detected != _enterSends)
                {
                    _enterSends = detected;
                    StateHasChanged();
                }
            }
        }

        // New draft, new text. The OLD key is never touched again.
        if (DraftKey != null && _loadedDraftFor != DraftKey)
        {
            // Set before the await, so a render that happens while loading does not start a second
            // load for the same key.
            _loadedDraftFor = DraftKey;
            var draft = await _module.InvokeAsync<string?>("loadDraft", DraftKey);
            // A stored draft never overwrites text already in the box, and an empty stored draft
            // is ignored.
            if (!string.IsNullOrEmpty(draft) && string.IsNullOrEmpty(_inputText))
            {
                _inputText = draft;
                StateHasChanged();
            }
        }
    }

    private async Task OnInput(ChangeEventArgs e)
    {
        _inputText = e.Value?.ToString() ?? string.Empty;
        // Every keystroke is saved, including an emptied box.
        await PersistDraft(_inputText);
    }

    // Composer persistence: survives F5 until sent.
    private async Task PersistDraft(string value)
    {
        // Input that arrives before the module has loaded, or without a DraftKey, is not stored.
        if (DraftKey == null || _module == null)
            return;
        await _module.InvokeVoidAsync("saveDraft", DraftKey, value);
    }

    private async Task OnKeyDown(KeyboardEventArgs e)
    {
        // Enter sends; Shift+Enter falls through to the textarea's default and inserts a
        // newline. Sending is click/Enter — never onblur/onchange, so a scroll, focus loss, navigation or
        // pane switch with half-typed text cannot deliver a message nobody decided to send.
        if (e.Key == "Enter" && !e.ShiftKey && _enterSends)
        {
            await SendMessage();
        }
        else if (e.Key == "Escape")
            await OnCancel.InvokeAsync();
    }

    private async Task SendMessage()
    {
        // Enter reaches this without going through the button's disabled state, so the check is
        // repeated here.
        if (Disabled || string.IsNullOrWhiteSpace(_inputText))
            return;

        var message = _inputText;
        // The text is captured and cleared before any await, so a second Enter arriving during
        // clearDraft or OnSend sees an empty box and sends nothing.
        _inputText = string.Empty;

        // The stored draft is cleared before OnSend runs. If OnSend throws, the text is already
        // gone from both the box and storage.
        if (DraftKey != null && _module != null)
            await _module.InvokeVoidAsync("clearDraft", DraftKey);

        await OnSend.InvokeAsync(message);
    }

    public async Task Focus()
    {
        // Needs at least one render so that _textArea has been captured.
        await _textArea.FocusAsync();
    }

    public void Clear()
    {
        // Leaves the stored draft untouched and does not re-render.
        _inputText = string.Empty;
    }

    public async ValueTask DisposeAsync()
    {
        if (_module != null)
        {
            // When the circuit is already gone, the browser-side module cannot be released, so the
            // disconnect is ignored.
            try { await _module.DisposeAsync(); }
            catch (JSDisconnectedException) { }
        }
    }
}
