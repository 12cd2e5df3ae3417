// Stand-in for MicroPlumberd (not served here): what a command handler tells the host about itself.
using Microsoft.Extensions.DependencyInjection;

namespace MicroPlumberd.Services;

public interface IServiceTypeRegister
{
    static abstract IServiceCollection RegisterHandlers(IServiceCollection services, bool scoped = true);
    static abstract IEnumerable<Type> CommandTypes { get; }
    static abstract IEnumerable<Type> ReturnTypes { get; }
    static abstract IEnumerable<Type> FaultTypes { get; }
}
