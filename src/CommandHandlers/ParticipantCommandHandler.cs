/*
 * Turns a participant registration command into a ParticipantRegistered event appended to that
 * participant's stream. The interface Execute wraps Handle and returns null. The string-keyed
 * Execute does the same for RegisterParticipant and returns null for anything else.
 */
using EvraNix.Chat;
using EvraNix.Chat.Commands;
using EvraNix.Chat.Events;
using MicroPlumberd;
using MicroPlumberd.Services;

namespace EvraNix.Chat.CommandHandlers;

[CommandHandler]
public partial class ParticipantCommandHandler : 
    ICommandHandler<ParticipantId, RegisterParticipant> 
{
    private IPlumberInstance _plumber;

    public ParticipantCommandHandler(IPlumberInstance plumber) {
        _plumber = plumber;
    }

    public async Task Handle(ParticipantId id, RegisterParticipant cmd){
        // A null Email is stored as an empty string, while Name is passed on unchanged.
        await _plumber.AppendEvent(new ParticipantRegistered {
            Email = cmd.Email ?? string.Empty,
            Name = cmd.Name
        }, id);
    }

    async Task<object?> ICommandHandler<ParticipantId, RegisterParticipant>.Execute(ParticipantId id, RegisterParticipant cmd) { await Handle(id, cmd); return null; }
    public async Task<object?> Execute(string id, object command) => command switch {
        RegisterParticipant c => await ((ICommandHandler<RegisterParticipant>)this).Execute(id, c),
        _ => null
    };
}
