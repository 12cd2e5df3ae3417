// Stand-in for MicroPlumberd (not served here): command handler contracts.
namespace MicroPlumberd.Services;

public interface ICommandHandler<TCommand>
{
    Task<object?> Execute(string id, TCommand command);
}

public interface ICommandHandler<TId, TCommand> : ICommandHandler<TCommand>
    where TId : IParsable<TId>
{
    Task<object?> Execute(TId id, TCommand command);

    /// <summary>The string form parses the id and hands on to the typed form.</summary>
    Task<object?> ICommandHandler<TCommand>.Execute(string id, TCommand command) => Execute(TId.Parse(id, null), command);
}
