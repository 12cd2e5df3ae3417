/*
 * Integration tests that build the chat host with a recording email sink, send commands through
 * the command bus keyed by an aggregate or stream id, and then check the read models, the email
 * processor and the membership aggregate. Each test class instance builds its own service provider
 * in the constructor, and each test resolves read models from that provider after sending its
 * commands.
 */
using EvraNix.Chat.Commands;
using EvraNix.Chat.Domain;
using EvraNix.Chat.ReadModels;
using EvraNix.Tags;
using MicroPlumberd;
using Microsoft.Extensions.DependencyInjection;

namespace EvraNix.Chat.Tests;

public class ModuleTests
{
    /// <summary>
    /// Passed into ChatHost.Build so that the email processor's notifications land in Sent, where
    /// the email test reads them back.
    /// </summary>
    private readonly RecordingEmail _email = new();
    private readonly ServiceProvider _services;
    private readonly ICommandBus _bus;

    /// <summary>
    /// xUnit creates a new instance for each test, so this constructor builds a new provider and
    /// bus for every test.
    /// </summary>
    public ModuleTests()
    {
        _services = ChatHost.Build(_email);
        _bus = _services.GetRequiredService<ICommandBus>();
    }

    private T Get<T>() where T : notnull => _services.GetRequiredService<T>();

    [Fact]
    public async Task Workspace_is_defined_then_renamed()
    {
        var id = new WorkspaceId(Guid.NewGuid());
        // The second DefineWorkspace uses the same id, so it is expected to rename the workspace
        // rather than add another one; Assert.Single checks that.
        await _bus.SendAsync(id, new DefineWorkspace { Name = "Support" });
        await _bus.SendAsync(id, new DefineWorkspace { Name = "Help desk" });

        var workspace = Get<WorkspaceReadModel>().GetById(id);
        Assert.Equal("Help desk", workspace?.Name);
        Assert.Single(Get<WorkspaceReadModel>().Workspaces);
    }

    [Fact]
    public async Task Participants_are_found_by_id_and_by_email_in_any_case()
    {
        var ada = new ParticipantId(Guid.NewGuid());
        var bob = new ParticipantId(Guid.NewGuid());
        await _bus.SendAsync(ada, new RegisterParticipant { Name = "Ada", Email = "Ada@Example.org" });
        // A whitespace-only email still registers Bob, but the lookup below for " " must return
        // null, while the count stays at 2.
        await _bus.SendAsync(bob, new RegisterParticipant { Name = "Bob", Email = " " });

        var participants = Get<ParticipantReadModel>();
        Assert.Equal("Bob", participants.GetById(bob)?.Name);
        Assert.Equal(ada, participants.GetByEmail("ada@EXAMPLE.org")?.Id);
        Assert.Null(participants.GetByEmail(" "));
        Assert.Equal(2, participants.Participants.Count);
    }

    [Fact]
    public async Task Channel_is_found_by_tag_and_kind_and_redefining_drops_a_tag()
    {
        var workspace = new WorkspaceId(Guid.NewGuid());
        var channel = new ChannelId(Guid.NewGuid());
        var order = new ExternalReference("order", "42");
        var client = new ExternalReference("client", "7");
        // The order tag is given twice; the read model is expected to keep [order, client] in
        // first-seen order with the duplicate removed.
        await _bus.SendAsync(channel, new DefineChannel { WorkspaceId = workspace, Name = "Order 42", Tags = [order, client, order] });

        var channels = Get<ChannelReadModel>();
        var model = Assert.Single(channels.GetByWorkspaceId(workspace));
        Assert.Equal([order, client], model.Tags);
        // A freshly built ExternalReference finds the channel, so tags match by value; "ORDER"
        // finding kind "order" shows the kind match ignores case.
        Assert.Same(model, Assert.Single(channels.ByTag(new ExternalReference("order", "42"))));
        Assert.Same(model, Assert.Single(channels.ByTagKind("ORDER")));

        // Redefining with only the order tag must drop client from both tag lookups and update the
        // same model object in place, as Assert.Same and the new Name show.
        await _bus.SendAsync(channel, new DefineChannel { WorkspaceId = workspace, Name = "Order 42 (closed)", Tags = [order] });

        Assert.Equal("Order 42 (closed)", model.Name);
        Assert.Empty(channels.ByTag(client));
        Assert.Empty(channels.ByTagKind("client"));
        Assert.Same(model, Assert.Single(channels.ByTag(order)));
        Assert.Single(channels.GetByWorkspaceId(workspace));
    }

    [Fact]
    public async Task Messages_are_sent_and_one_is_marked_read()
    {
        var channel = new ChannelId(Guid.NewGuid());
        var sender = new ParticipantId(Guid.NewGuid());
        var ownId = Guid.NewGuid();
        await _bus.SendAsync(channel, new DefineChannel { WorkspaceId = new WorkspaceId(Guid.NewGuid()), Name = "General" });
        await _bus.SendAsync(channel, new SendMessage { ChannelId = channel, SenderId = sender, Content = "hello" });
        // The first message gets a generated id, while this one supplies ownId, which
        // MarkMessageAsRead then targets.
        await _bus.SendAsync(channel, new SendMessage { ChannelId = channel, SenderId = sender, Content = "again", MessageId = ownId });
        await _bus.SendAsync(channel, new MarkMessageAsRead { MessageId = new MessageId(ownId), ReadBy = sender });

        var messages = Get<ChannelReadModel>().GetById(channel)!.Messages;
        Assert.Equal(["hello", "again"], messages.Select(m => (string)m.Content));
        Assert.Equal(new MessageId(ownId), messages[1].Id);
        Assert.NotEqual(messages[0].Id, messages[1].Id);
        // Only the second message, whose id was marked read, reads as true.
        Assert.Equal([false, true], messages.Select(m => m.IsRead));
        Assert.All(messages, m => Assert.Equal(sender, m.SenderId));
    }

    [Fact]
    public async Task Email_processor_notifies_each_message_with_the_channel_from_the_stream()
    {
        var channel = new ChannelId(Guid.NewGuid());
        var sender = new ParticipantId(Guid.NewGuid());
        // The command's ChannelId differs from the stream id, and the recorded email must carry
        // the stream id, not the one in the command.
        await _bus.SendAsync(channel, new SendMessage { ChannelId = new ChannelId(Guid.NewGuid()), SenderId = sender, Content = "ping" });

        Assert.Equal([(channel, "ping", sender)], _email.Sent);
    }

    [Fact]
    public async Task Membership_is_provisioned_and_extended_through_the_aggregate()
    {
        var provisioned = new ChannelId(Guid.NewGuid());
        var open = new ChannelId(Guid.NewGuid());
        var ada = new ParticipantId(Guid.NewGuid());
        foreach (var id in new[] { provisioned, open })
            await _bus.SendAsync(id, new DefineChannel { WorkspaceId = new WorkspaceId(Guid.NewGuid()), Name = "c" });
        var coverage = Get<ChannelMembershipCoverageModel>();
        Assert.Equal(2, coverage.ChannelsWithoutMembership.Count);
        // With both channels defined and none provisioned, the coverage text reads "2 of 2".
        Assert.StartsWith("chat: 2 of 2 channel(s) have NO membership record", coverage.Describe());

        var plumber = Get<IPlumberInstance>();
        var membership = await plumber.Get<ChannelMembershipAggregate>(provisioned);
        Assert.False(membership.IsProvisioned);
        membership.Provision();
        // Provision is called twice and Add once before saving; after the reload, IsProvisioned
        // and Admits(ada) must both be true.
        membership.Provision();
        membership.Add(ada);
        await plumber.SaveChanges(membership);

        var reloaded = await plumber.Get<ChannelMembershipAggregate>(provisioned);
        Assert.True(reloaded.IsProvisioned);
        Assert.True(reloaded.Admits(ada));
        // Adding a participant who is already admitted must leave no pending changes.
        reloaded.Add(ada);
        Assert.False(reloaded.HasPendingChanges);
        // Saving membership for provisioned removes it from the coverage list and leaves only
        // open.
        Assert.Equal([open], coverage.ChannelsWithoutMembership);
        Assert.StartsWith("chat: 1 of 2 channel(s)", coverage.Describe());
    }
}
