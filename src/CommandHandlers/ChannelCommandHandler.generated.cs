/*
 * Registers the channel handler with dependency injection under each command interface it serves,
 * and reports the command, return and fault types it covers. The scoped flag picks the lifetime.
 * Scoped mode adds one scoped registration per interface, while singleton mode adds the class once
 * and points every interface at that instance. In both modes each interface registration is
 * followed by a Decorate call that wraps it in CommandHandlerAttributeValidator for the same
 * command type.
 */
using System;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using MicroPlumberd.Services;

namespace EvraNix.Chat.CommandHandlers;

public partial class ChannelCommandHandler :
    global::MicroPlumberd.Services.IServiceTypeRegister
{
    /// <summary>
    /// Lists the three commands in the order of the interfaces the class implements; keep it in
    /// step with the registrations below.
    /// </summary>
    private static readonly Type[] _commandTypes = new[] {
        typeof(global::EvraNix.Chat.Commands.DefineChannel),
        typeof(global::EvraNix.Chat.Commands.SendMessage),
        typeof(global::EvraNix.Chat.Commands.MarkMessageAsRead)};

    /// <summary>
    /// Empty because every Execute returns null, so no command reports a result type.
    /// </summary>
    private static readonly Type[] _returnTypes = Array.Empty<Type>();

    /// <summary>
    /// No fault types are declared for these commands.
    /// </summary>
    private static readonly Type[] _faultTypes = Array.Empty<Type>();

    static global::Microsoft.Extensions.DependencyInjection.IServiceCollection global::MicroPlumberd.Services.IServiceTypeRegister.RegisterHandlers(
        global::Microsoft.Extensions.DependencyInjection.IServiceCollection services,
        bool scoped = true)
    {
        // Each AddScoped registers the handler separately, so within one scope the three
        // interfaces resolve to separate handler objects.
        if (scoped)
        {
            services.AddScoped<global::MicroPlumberd.Services.ICommandHandler<global::EvraNix.Chat.Commands.DefineChannel>, ChannelCommandHandler>();
            services.Decorate<global::MicroPlumberd.Services.ICommandHandler<global::EvraNix.Chat.Commands.DefineChannel>, global::MicroPlumberd.Services.CommandHandlerAttributeValidator<global::EvraNix.Chat.Commands.DefineChannel>>();
            services.AddScoped<global::MicroPlumberd.Services.ICommandHandler<global::EvraNix.Chat.Commands.SendMessage>, ChannelCommandHandler>();
            services.Decorate<global::MicroPlumberd.Services.ICommandHandler<global::EvraNix.Chat.Commands.SendMessage>, global::MicroPlumberd.Services.CommandHandlerAttributeValidator<global::EvraNix.Chat.Commands.SendMessage>>();
            services.AddScoped<global::MicroPlumberd.Services.ICommandHandler<global::EvraNix.Chat.Commands.MarkMessageAsRead>, ChannelCommandHandler>();
            services.Decorate<global::MicroPlumberd.Services.ICommandHandler<global::EvraNix.Chat.Commands.MarkMessageAsRead>, global::MicroPlumberd.Services.CommandHandlerAttributeValidator<global::EvraNix.Chat.Commands.MarkMessageAsRead>>();
        }
        else
        {
            // The class is registered once and the factories below resolve it, so all three
            // interfaces share one handler and one plumber reference for the application's
            // lifetime.
            services.AddSingleton<ChannelCommandHandler>();
            services.AddSingleton<global::MicroPlumberd.Services.ICommandHandler<global::EvraNix.Chat.Commands.DefineChannel>>(sp => sp.GetRequiredService<ChannelCommandHandler>());
            services.Decorate<global::MicroPlumberd.Services.ICommandHandler<global::EvraNix.Chat.Commands.DefineChannel>, global::MicroPlumberd.Services.CommandHandlerAttributeValidator<global::EvraNix.Chat.Commands.DefineChannel>>();
            services.AddSingleton<global::MicroPlumberd.Services.ICommandHandler<global::EvraNix.Chat.Commands.SendMessage>>(sp => sp.GetRequiredService<ChannelCommandHandler>());
            services.Decorate<global::MicroPlumberd.Services.ICommandHandler<global::EvraNix.Chat.Commands.SendMessage>, global::MicroPlumberd.Services.CommandHandlerAttributeValidator<global::EvraNix.Chat.Commands.SendMessage>>();
            services.AddSingleton<global::MicroPlumberd.Services.ICommandHandler<global::EvraNix.Chat.Commands.MarkMessageAsRead>>(sp => sp.GetRequiredService<ChannelCommandHandler>());
            services.Decorate<global::MicroPlumberd.Services.ICommandHandler<global::EvraNix.Chat.Commands.MarkMessageAsRead>, global::MicroPlumberd.Services.CommandHandlerAttributeValidator<global::EvraNix.Chat.Commands.MarkMessageAsRead>>();
        }
        
        // Returns the same collection so registration calls can be chained.
        return services;
    }

    static IEnumerable<Type> global::MicroPlumberd.Services.IServiceTypeRegister.CommandTypes => _commandTypes;

    static IEnumerable<Type> global::MicroPlumberd.Services.IServiceTypeRegister.ReturnTypes => _returnTypes;

    static IEnumerable<Type> global::MicroPlumberd.Services.IServiceTypeRegister.FaultTypes => _faultTypes;
}
