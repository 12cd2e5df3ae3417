// Stand-in for MicroPlumberd and EventStoreDB (neither is served here): one in-memory event log whose
// appends reach the subscribed event handlers in order, before the append returns.
using System.Reflection;
using MicroPlumberd.Services;
using Microsoft.Extensions.DependencyInjection;

namespace MicroPlumberd;

/// <summary>An event handler and the event types it takes, as registered by <c>AddEventHandler</c>.</summary>
public sealed record EventHandlerSubscription(Func<IServiceProvider, IEventHandler> Resolve, IReadOnlySet<Type> Types);

public sealed class InMemoryPlumber : IPlumberInstance
{
    private readonly List<(string Stream, object Event)> _log = new();
    private readonly SemaphoreSlim _gate = new(1, 1);
    private readonly (IEventHandler Handler, IReadOnlySet<Type> Types)[] _handlers;

    public InMemoryPlumber(IServiceProvider services, IEnumerable<EventHandlerSubscription> subscriptions)
    {
        _handlers = subscriptions.Select(s => (s.Resolve(services), s.Types)).ToArray();
    }

    public Task AppendEvent(object evt, object id)
    {
        var category = id.GetType().Name;
        if (category.EndsWith("Id")) category = category[..^2];
        return Append($"{category}-{id}", [evt]);
    }

    public async Task<T> Get<T>(object id) where T : IAggregate<T>
    {
        var aggregate = T.Empty(id);
        var stream = AggregateStream(aggregate);
        await _gate.WaitAsync();
        try { aggregate.Rehydrate(_log.Where(e => e.Stream == stream).Select(e => e.Event).ToList()); }
        finally { _gate.Release(); }
        return aggregate;
    }

    public async Task SaveChanges(IAggregate aggregate)
    {
        await Append(AggregateStream(aggregate), aggregate.PendingEvents);
        aggregate.AckCommitted();
    }

    private static string AggregateStream(IAggregate aggregate)
    {
        var type = aggregate.GetType();
        return $"{type.GetCustomAttribute<OutputStreamAttribute>()?.Name ?? type.Name}-{aggregate.Id}";
    }

    private async Task Append(string stream, IEnumerable<object> events)
    {
        await _gate.WaitAsync();
        try
        {
            foreach (var ev in events.ToList())
            {
                _log.Add((stream, ev));
                var metadata = new Metadata(stream, DateTimeOffset.UtcNow);
                foreach (var (handler, types) in _handlers)
                    if (types.Contains(ev.GetType()))
                        await handler.Handle(metadata, ev);
            }
        }
        finally { _gate.Release(); }
    }
}

/// <summary>Runs each command through the <see cref="ICommandHandler{TCommand}"/> registered for its type, in a new scope.</summary>
public sealed class InMemoryCommandBus(IServiceScopeFactory scopes) : ICommandBus
{
    public async Task SendAsync(object recipientId, object command)
    {
        await using var scope = scopes.CreateAsyncScope();
        var handlerType = typeof(ICommandHandler<>).MakeGenericType(command.GetType());
        var handler = scope.ServiceProvider.GetRequiredService(handlerType);
        var execute = handlerType.GetMethod(nameof(ICommandHandler<object>.Execute))!;
        await (Task)execute.Invoke(handler, BindingFlags.DoNotWrapExceptions, null, [recipientId.ToString(), command], null)!;
    }
}

/// <summary>How a host wires the stand-in.</summary>
public static class PlumberServiceCollectionExtensions
{
    /// <summary>Registers the in-memory plumber and the command bus.</summary>
    public static IServiceCollection AddPlumberd(this IServiceCollection services) => services
        .AddSingleton<IPlumberInstance, InMemoryPlumber>()
        .AddSingleton<ICommandBus, InMemoryCommandBus>();

    /// <summary>Registers a command handler through its own <c>RegisterHandlers</c>.</summary>
    public static IServiceCollection AddCommandHandler<T>(this IServiceCollection services, bool scoped = true)
        where T : IServiceTypeRegister => T.RegisterHandlers(services, scoped);

    /// <summary>Registers an event handler as a singleton and subscribes it to the event types it lists.</summary>
    public static IServiceCollection AddEventHandler<T>(this IServiceCollection services)
        where T : class, IEventHandler, ITypeRegister => services
        .AddSingleton<T>()
        .AddSingleton(new EventHandlerSubscription(sp => sp.GetRequiredService<T>(), T.Types.ToHashSet()));
}
