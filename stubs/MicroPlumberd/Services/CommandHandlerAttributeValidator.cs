// Stand-in for MicroPlumberd (not served here): validates a command's DataAnnotations before its handler runs.
using System.ComponentModel.DataAnnotations;

namespace MicroPlumberd.Services;

public sealed class CommandHandlerAttributeValidator<TCommand>(ICommandHandler<TCommand> inner) : ICommandHandler<TCommand>
    where TCommand : notnull
{
    public Task<object?> Execute(string id, TCommand command)
    {
        Validator.ValidateObject(command, new ValidationContext(command), validateAllProperties: true);
        return inner.Execute(id, command);
    }
}
