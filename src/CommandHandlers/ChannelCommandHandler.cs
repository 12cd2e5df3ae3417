/*
 * Turns channel commands into events appended to the given channel's stream through the injected
 * plumber instance. Each Handle maps one command onto one event, with no reads or checks of its
 * own. The explicit interface Execute methods await Handle and return null. The string-keyed
 * Execute picks the matching one by the command's runtime type and returns null for any other
 * command.
 */
using EvraNix.Chat;
using EvraNix.Chat.Commands;
using EvraNix.Chat.Events;
using MicroPlumberd;
using MicroPlumberd.Services;
using EvraNix.Chat.Services;

namespace EvraNix.Chat.CommandHandlers;

[CommandHandler]
public partial class ChannelCommandHandler : 
    ICommandHandler<ChannelId, DefineChannel>, 
    ICommandHandler<ChannelId, SendMessage>,
    ICommandHandler<ChannelId, MarkMessageAsRead>
{
    private IPlumberInstance _plumber;

    public ChannelCommandHandler(IPlumberInstance plumber) {
        _plumber = plumber;
    }

    public async Task Handle(ChannelId id, DefineChannel cmd){
        // Tags are copied with duplicates removed in first-seen order, so ["a","a","b"] becomes
        // ["a","b"]. A null or empty list gives null, because null?.Count > 0 is false.
        await _plumber.AppendEvent(new ChannelDefined {
            WorkspaceId = cmd.WorkspaceId,
            Name = cmd.Name,
            Tags = cmd.Tags?.Count > 0 ? cmd.Tags.Distinct().ToList() : null
        }, id);
    }

    public async Task Handle(ChannelId id, SendMessage cmd){
        // The event id is MessageId when the command sets one, and the command's own Id otherwise.
        await _plumber.AppendEvent(new MessageSent
        {
            Id = cmd.MessageId ?? cmd.Id,
            SenderId = cmd.SenderId,
            Content = cmd.Content
        }, id);
    }

    public async Task Handle(ChannelId id, MarkMessageAsRead cmd){
        await _plumber.AppendEvent(new MessageRead {
            MessageId = cmd.MessageId,
            ReadBy = cmd.ReadBy
        }, id);
    }

    async Task<object?> ICommandHandler<ChannelId, DefineChannel>.Execute(ChannelId id, DefineChannel cmd) { await Handle(id, cmd); return null; }
    async Task<object?> ICommandHandler<ChannelId, SendMessage>.Execute(ChannelId id, SendMessage cmd) { await Handle(id, cmd); return null; }
    async Task<object?> ICommandHandler<ChannelId, MarkMessageAsRead>.Execute(ChannelId id, MarkMessageAsRead cmd) { await Handle(id, cmd); return null; }
    public async Task<object?> Execute(string id, object command) => command switch {
        DefineChannel c => await ((ICommandHandler<DefineChannel>)this).Execute(id, c),
        SendMessage c => await ((ICommandHandler<SendMessage>)this).Execute(id, c),
        MarkMessageAsRead c => await ((ICommandHandler<MarkMessageAsRead>)this).Execute(id, c),
        _ => null
    };
}
