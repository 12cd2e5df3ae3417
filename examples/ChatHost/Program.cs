/*
 * Starts a Blazor Server host with MudBlazor and the chat module, then seeds data through the
 * command bus before serving requests. It creates one workspace, two participants and two channels
 * in that workspace, all addressed by the fixed ids in Seed.
 */
using ChatHost;
using ChatHost.Components;
using EvraNix.Chat.CommandHandlers;
using EvraNix.Chat.Commands;
using EvraNix.Chat.Processors;
using EvraNix.Chat.ReadModels;
using EvraNix.Chat.Services;
using MicroPlumberd;
using MudBlazor.Services;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddRazorComponents().AddInteractiveServerComponents();
builder.Services.AddMudServices();

// The chat module: the stand-in plumber and bus, the command handlers, and the read models and the
// e-mail processor as event handlers (the components inject the same singletons).
builder.Services
    .AddPlumberd()
    .AddCommandHandler<WorkspaceCommandHandler>()
    .AddCommandHandler<ParticipantCommandHandler>()
    .AddCommandHandler<ChannelCommandHandler>()
    .AddEventHandler<ChannelReadModel>()
    .AddEventHandler<ParticipantReadModel>()
    .AddEventHandler<WorkspaceReadModel>()
    .AddEventHandler<ChannelMembershipCoverageModel>()
    .AddEventHandler<EmailNotificationProcessor>()
    .AddSingleton<IEmailNotificationService, LogEmailNotificationService>();

var app = builder.Build();
app.UseAntiforgery();
app.MapStaticAssets();
app.MapRazorComponents<App>().AddInteractiveServerRenderMode();

// The bus comes from the root provider but opens a new scope for each command, so handlers
// registered as scoped still resolve.
var bus = app.Services.GetRequiredService<ICommandBus>();
// Each send is awaited in turn. The workspace is therefore defined before the channels that name
// it, and all seeding is finished before app.Run serves the first request.
await bus.SendAsync(Seed.Workspace, new DefineWorkspace { Name = "Support" });
await bus.SendAsync(Seed.Ada, new RegisterParticipant { Name = "Ada Lovelace", Email = "ada@example.org" });
await bus.SendAsync(Seed.Bob, new RegisterParticipant { Name = "Bob Stone", Email = "bob@example.org" });
await bus.SendAsync(Seed.General, new DefineChannel { WorkspaceId = Seed.Workspace, Name = "General" });
await bus.SendAsync(Seed.Orders, new DefineChannel { WorkspaceId = Seed.Workspace, Name = "Orders" });

app.Run();
