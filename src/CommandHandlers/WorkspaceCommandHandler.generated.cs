/*
 * Registers the workspace handler with dependency injection for DefineWorkspace and reports that
 * command type, with no return or fault types. The scoped flag chooses between a scoped
 * registration and a single shared instance that the interface resolves through. In both cases the
 * interface is wrapped in CommandHandlerAttributeValidator.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using MicroPlumberd.Services;

namespace EvraNix.Chat.CommandHandlers;

public partial class WorkspaceCommandHandler :
    global::MicroPlumberd.Services.IServiceTypeRegister
{
    private static readonly Type[] _commandTypes = new[] {
        typeof(global::EvraNix.Chat.Commands.DefineWorkspace)};

    private static readonly Type[] _returnTypes = Array.Empty<Type>();

    private static readonly Type[] _faultTypes = Array.Empty<Type>();

    static global::Microsoft.Extensions.DependencyInjection.IServiceCollection global::MicroPlumberd.Services.IServiceTypeRegister.RegisterHandlers(
        global::Microsoft.Extensions.DependencyInjection.IServiceCollection services,
        bool scoped = true)
    {
        // Scoped is the default, which gives each scope its own handler.
        if (scoped)
        {
            services.AddScoped<global::MicroPlumberd.Services.ICommandHandler<global::EvraNix.Chat.Commands.DefineWorkspace>, WorkspaceCommandHandler>();
            services.Decorate<global::MicroPlumberd.Services.ICommandHandler<global::EvraNix.Chat.Commands.DefineWorkspace>, global::MicroPlumberd.Services.CommandHandlerAttributeValidator<global::EvraNix.Chat.Commands.DefineWorkspace>>();
        }
        else
        {
            // The class is registered as itself first so that the interface factory below hands
            // out this one instance.
            services.AddSingleton<WorkspaceCommandHandler>();
            services.AddSingleton<global::MicroPlumberd.Services.ICommandHandler<global::EvraNix.Chat.Commands.DefineWorkspace>>(sp => sp.GetRequiredService<WorkspaceCommandHandler>());
            services.Decorate<global::MicroPlumberd.Services.ICommandHandler<global::EvraNix.Chat.Commands.DefineWorkspace>, global::MicroPlumberd.Services.CommandHandlerAttributeValidator<global::EvraNix.Chat.Commands.DefineWorkspace>>();
        }
        
        return services;
    }

    static IEnumerable<Type> global::MicroPlumberd.Services.IServiceTypeRegister.CommandTypes => _commandTypes;

    static IEnumerable<Type> global::MicroPlumberd.Services.IServiceTypeRegister.ReturnTypes => _returnTypes;

    static IEnumerable<Type> global::MicroPlumberd.Services.IServiceTypeRegister.FaultTypes => _faultTypes;
}
