// Stand-in for MicroPlumberd (not served here): the contracts the chat module and its host use.
namespace MicroPlumberd;

public interface IEventHandler
{
    Task Handle(Metadata m, object ev);
}

/// <summary>The event types a handler or aggregate accepts.</summary>
public interface ITypeRegister
{
    static abstract IEnumerable<Type> Types { get; }
}

public interface IPlumberInstance
{
    /// <summary>Appends to the stream <c>&lt;id type's name less "Id"&gt;-&lt;id&gt;</c>.</summary>
    Task AppendEvent(object evt, object id);

    /// <summary>Loads an aggregate by replaying its stream; a new aggregate has Version -1.</summary>
    Task<T> Get<T>(object id) where T : IAggregate<T>;

    /// <summary>Appends the aggregate's pending events to its stream.</summary>
    Task SaveChanges(IAggregate aggregate);
}

public interface ICommandBus
{
    Task SendAsync(object recipientId, object command);
}

public interface IAggregate
{
    object Id { get; }
    long Version { get; }
    IReadOnlyList<object> PendingEvents { get; }
    void Rehydrate(IEnumerable<object> history);
    void AckCommitted();
}

public interface IAggregate<TSelf> : IAggregate where TSelf : IAggregate<TSelf>
{
    static abstract TSelf Empty(object id);
}
