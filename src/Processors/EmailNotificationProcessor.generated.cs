/*
 * Routes events from the plumber to the typed Given overload. MessageSent is the only case, and
 * Types lists only that type, so the plumber delivers nothing else. Any other event type throws
 * ArgumentException.
 */
using EvraNix.Chat.Events;
using MicroPlumberd;

namespace EvraNix.Chat.Processors;

public partial class EmailNotificationProcessor : IEventHandler, ITypeRegister
{
    Task IEventHandler.Handle(Metadata m, object ev) => Given(m, ev);

    public async Task Given(Metadata m, object ev)
    {
        switch (ev)
        {
            case MessageSent messageSent:
                await Given(m, messageSent);
                break;
            default:
                throw new ArgumentException("Unknown event type", ev.GetType().Name);
        }
    }

    static IEnumerable<Type> ITypeRegister.Types => [typeof(MessageSent)];
}
