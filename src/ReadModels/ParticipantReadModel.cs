/*
 * Maintains an in-memory directory of participants built from ParticipantRegistered events,
 * indexed by stream id and by lowercased email. Handle dispatches each event to the typed handler.
 * That handler creates or updates the ParticipantEntity in place, then moves its email mapping to
 * the new address. Email lookups ignore case because both writes and reads lowercase the key.
 */
using System.ComponentModel;
using System.Collections.Concurrent;
using MicroPlumberd;
using EvraNix.Chat.Events;

namespace EvraNix.Chat.ReadModels;

[OutputStream("ParticipantReadModel_v1")]
[EventHandler]
public class ParticipantReadModel : INotifyPropertyChanged, IEventHandler, ITypeRegister
{
    private readonly ConcurrentDictionary<ParticipantId, ParticipantEntity> _indexById = new();
    private readonly ConcurrentDictionary<string, ParticipantId> _idByEmail = new();

    public IReadOnlyDictionary<ParticipantId, ParticipantEntity> Participants => _indexById;

    public ParticipantEntity? GetById(ParticipantId id)
        => _indexById.TryGetValue(id, out var v) ? v : null;

    public ParticipantEntity? GetByEmail(string email)
        => string.IsNullOrWhiteSpace(email) || !_idByEmail.TryGetValue(email.ToLowerInvariant(), out var id) ? null : GetById(id);

    private Task Given(Metadata m, ParticipantRegistered ev)
    {
        var id = m.StreamId<ParticipantId>();
        var entity = _indexById.GetOrAdd(id, _ => new ParticipantEntity { Id = id });
        // The former address stops finding this participant, unless a later registration took it over.
        if (!string.IsNullOrWhiteSpace(entity.Email))
            _idByEmail.TryRemove(new KeyValuePair<string, ParticipantId>(entity.Email.ToLowerInvariant(), id));
        entity.Email = ev.Email ?? string.Empty;
        entity.Name = ev.Name;

        if (!string.IsNullOrWhiteSpace(ev.Email))
            _idByEmail[ev.Email.ToLowerInvariant()] = id;

        // Participants always returns the same dictionary instance, so this event is the signal to
        // bound views that its contents changed.
        OnPropertyChanged(nameof(Participants));
        return Task.CompletedTask;
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    Task IEventHandler.Handle(Metadata m, object ev) => Given(m, ev);

    public async Task Given(Metadata m, object ev)
    {
        switch (ev)
        {
            case ParticipantRegistered participantRegistered:
                await Given(m, participantRegistered);
                break;
            default:
                throw new ArgumentException("Unknown event type", ev.GetType().Name);
        }
    }

    static IEnumerable<Type> ITypeRegister.Types => [typeof(ParticipantRegistered)];
}

public class ParticipantEntity : INotifyPropertyChanged
{
    public ParticipantId Id { get; init; }

    private string _email = string.Empty;
    public string Email { get => _email; set => SetField(ref _email, value); }

    /// <summary>
    /// _name has no initializer, so Name reads null until a registration sets it.
    /// </summary>
    private string _name;
    public string Name { get => _name; set => SetField(ref _name, value); }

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
