// Stand-in for MicroPlumberd (not served here): an event-sourced aggregate's state, version and pending events.
namespace MicroPlumberd;

public abstract class AggregateBase<TId, TState>(TId id) : IAggregate
    where TId : notnull
    where TState : new()
{
    private readonly List<object> _pending = new();

    public TId Id { get; } = id;
    public TState State { get; private set; } = new();

    /// <summary>-1 until the aggregate's stream holds an event.</summary>
    public long Version { get; private set; } = -1;

    public bool HasPendingChanges => _pending.Count > 0;

    protected abstract TState Given(TState state, object ev);

    /// <summary>Applies the event at once and keeps it until the aggregate is saved.</summary>
    protected void AppendPendingChange(object ev)
    {
        State = Given(State, ev);
        _pending.Add(ev);
    }

    object IAggregate.Id => Id;
    IReadOnlyList<object> IAggregate.PendingEvents => _pending;

    void IAggregate.Rehydrate(IEnumerable<object> history)
    {
        foreach (var ev in history)
        {
            State = Given(State, ev);
            Version++;
        }
    }

    void IAggregate.AckCommitted()
    {
        Version += _pending.Count;
        _pending.Clear();
    }
}
