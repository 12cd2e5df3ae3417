/*
 * Turns a workspace definition command into a WorkspaceDefined event that carries only the name
 * and is appended to that workspace's stream. Both Execute methods go through Handle and return
 * null, and the string-keyed one returns null for any other command type.
 */
using EvraNix.Chat;
using EvraNix.Chat.Commands;
using EvraNix.Chat.Events;
using MicroPlumberd;
using MicroPlumberd.Services;

namespace EvraNix.Chat.CommandHandlers;

[CommandHandler]
public partial class WorkspaceCommandHandler : 
    ICommandHandler<WorkspaceId, DefineWorkspace> 
{
    private IPlumberInstance _plumber;

    public WorkspaceCommandHandler(IPlumberInstance plumber) {
        _plumber = plumber;
    }

    public async Task Handle(WorkspaceId id, DefineWorkspace cmd){
        await _plumber.AppendEvent(new WorkspaceDefined {
            Name = cmd.Name
        }, id);
    }

    async Task<object?> ICommandHandler<WorkspaceId, DefineWorkspace>.Execute(WorkspaceId id, DefineWorkspace cmd) { await Handle(id, cmd); return null; }
    public async Task<object?> Execute(string id, object command) => command switch {
        DefineWorkspace c => await ((ICommandHandler<DefineWorkspace>)this).Execute(id, c),
        _ => null
    };
}
