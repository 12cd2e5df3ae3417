/*
 * Maintains in-memory views of chat channels built from replayed events. ChannelReadModel receives
 * each event through Handle and switches on its type. A ChannelDefined event creates or updates a
 * ChannelModel, while message events go to the ChannelModel found by the event's stream id.
 * Channels can be found by id, by workspace and by tag, and the ChannelDefined handler keeps these
 * three indexes in step. A message or read event for a channel that has not been defined yet is
 * dropped.
 */
using MicroPlumberd;
using EvraNix.Chat.Events;
using EvraNix.Tags;
using System.Collections.Concurrent;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace EvraNix.Chat.ReadModels;

public class ChannelModel : INotifyPropertyChanged
{
    private readonly ObservableCollection<Message> _messages = new();
    private readonly ConcurrentDictionary<MessageId, Message> _messagesById = new();

    public ChannelId Id { get; init; }
    public WorkspaceId WorkspaceId { get; init; }

    private string _name = string.Empty;
    public string Name { get => _name; set => SetField(ref _name, value); }

    private IReadOnlyList<ExternalReference> _tags = Array.Empty<ExternalReference>();
    public IReadOnlyList<ExternalReference> Tags
    {
        get => _tags;
        set => SetField(ref _tags, value);
    }

    public IReadOnlyList<Message> Messages => _messages;

    public void Given(Metadata m, MessageSent ev)
    {
        var msg = new Message
        {
            Id = new MessageId(ev.Id),
            SenderId = ev.SenderId,
            Content = ev.Content,
            SentAt = m.Created()?.DateTime ?? DateTime.UtcNow,
        };
        // A repeated MessageSent with an id already seen is ignored, so the ordered list keeps one
        // entry per message id.
        if (!_messagesById.TryAdd(msg.Id, msg)) return;
        _messages.Add(msg);
    }

    public void Given(MessageRead ev)
    {
        // A read event for a message this channel never received is ignored.
        if (_messagesById.TryGetValue(ev.MessageId, out var msg))
            msg.IsRead = true;
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    protected bool SetField<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
    {
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}

[EventHandler]
public class ChannelReadModel : IEventHandler, ITypeRegister
{
    private readonly ConcurrentDictionary<ChannelId, ChannelModel> _indexById = new();
    private readonly ConcurrentDictionary<WorkspaceId, ObservableCollection<ChannelModel>> _channelsByWorkspaceId = new();
    private readonly ConcurrentDictionary<ExternalReference, IReadOnlyList<ChannelModel>> _channelsByTag = new();

    public ChannelModel? GetById(ChannelId id)
        => _indexById.TryGetValue(id, out var v) ? v : null;

    /// <summary>
    /// On a miss, a new empty collection is stored under the workspace. A caller holding the
    /// returned instance later sees that workspace's channels appear in it.
    /// </summary>
    public IReadOnlyList<ChannelModel> GetByWorkspaceId(WorkspaceId workspaceId)
        => _channelsByWorkspaceId.GetOrAdd(workspaceId, _ => new ObservableCollection<ChannelModel>());

    public IReadOnlyList<ChannelModel> ByTag(ExternalReference tag)
        => _channelsByTag.TryGetValue(tag, out var v) ? v : Array.Empty<ChannelModel>();

    /// <summary>
    /// All channels carrying at least one tag of the given <paramref name="kind"/>
    /// (the kind is lowercased before matching), deduplicated by channel.
    /// </summary>
    public IReadOnlyList<ChannelModel> ByTagKind(string kind)
    {
        // Kinds are compared by exact string equality with the lowercased argument, so "Project"
        // finds only tags whose Kind is "project". Distinct removes a channel that is listed under
        // several tags of that kind.
        var k = kind.ToLowerInvariant();
        return _channelsByTag
            .Where(e => e.Key.Kind == k)
            .SelectMany(e => e.Value)
            .Distinct()
            .ToList();
    }

    private Task Given(Metadata m, ChannelDefined ev)
    {
        var id = m.StreamId<ChannelId>();
        var channels = _channelsByWorkspaceId.GetOrAdd(ev.WorkspaceId, _ => new ObservableCollection<ChannelModel>());

        // Defensive dedupe of the incoming tag list.
        var newTags = ev.Tags is { Count: > 0 } t ? t.Distinct().ToList() : new List<ExternalReference>();

        // A repeated ChannelDefined for a known stream updates the existing model in place rather
        // than replacing it, so references already held by views stay valid.
        if (_indexById.TryGetValue(id, out var existing))
        {
            existing.Name = ev.Name;

            // Remove tag-index entries for tags no longer present.
            foreach (var removed in existing.Tags.Except(newTags))
                Unindex(removed, existing);

            existing.Tags = newTags;
        }
        else
        {
            var channel = new ChannelModel
            {
                Id = id,
                WorkspaceId = ev.WorkspaceId,
                Name = ev.Name,
                Tags = newTags,
            };
            _indexById[id] = channel;
            channels.Add(channel);
        }

        foreach (var tag in newTags)
            Index(tag, existing ?? _indexById[id]);

        return Task.CompletedTask;
    }

    private void Index(ExternalReference tag, ChannelModel channel)
    {
        // Builds a new list instead of changing the stored one, so a list already returned by
        // ByTag keeps its contents.
        _channelsByTag.AddOrUpdate(
            tag,
            _ => [channel],
            (_, list) => list.Contains(channel) ? list : [..list, channel]);
    }

    private void Unindex(ExternalReference tag, ChannelModel channel)
    {
        // Leaves an empty list under the tag instead of removing the key, so ByTag returns that
        // empty list afterwards.
        _channelsByTag.AddOrUpdate(
            tag,
            _ => Array.Empty<ChannelModel>(),
            (_, list) => list.Where(e => !ReferenceEquals(e, channel)).ToList());
    }

    private Task Given(Metadata m, MessageSent ev)
    {
        if (_indexById.TryGetValue(m.StreamId<ChannelId>(), out var channel))
            channel.Given(m, ev);
        return Task.CompletedTask;
    }

    private Task Given(Metadata m, MessageRead ev)
    {
        if (_indexById.TryGetValue(m.StreamId<ChannelId>(), out var channel))
            channel.Given(ev);
        return Task.CompletedTask;
    }

    Task IEventHandler.Handle(Metadata m, object ev) => Given(m, ev);

    public async Task Given(Metadata m, object ev)
    {
        switch (ev)
        {
            case ChannelDefined channelDefined:
                await Given(m, channelDefined);
                break;
            case MessageSent messageSent:
                await Given(m, messageSent);
                break;
            case MessageRead messageRead:
                await Given(m, messageRead);
                break;
            default:
                // Types below lists the same three event types; a type added there without a case
                // here makes its events throw.
                throw new ArgumentException("Unknown event type", ev.GetType().Name);
        }
    }

    static IEnumerable<Type> ITypeRegister.Types =>
    [
        typeof(ChannelDefined),
        typeof(MessageSent),
        typeof(MessageRead),
    ];
}
