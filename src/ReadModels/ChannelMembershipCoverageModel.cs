using System.Collections.Concurrent;
using MicroPlumberd;
using EvraNix.Chat.Events;

namespace EvraNix.Chat.ReadModels;

/// <summary>
/// Audits membership PROVISIONING COVERAGE: which channels will <b>never</b> be
/// narrowable because they have no <c>ChannelMembership</c> record at all. Such a channel
/// reads as <b>unrestricted</b> (every participant), so even with every client switched to
/// <c>ListChannels(participant)</c> it keeps receiving broadcasts — which is exactly why
/// backfilling is a prerequisite for deploying that change.
/// <para>
/// Pair this with the send-side
/// <c>ChatServerOptions.RefuseSendsOnChannelsWithoutMembership</c> strict mode: the
/// audit proves how far along the backfill is; the strict mode then refuses sends on any
/// channel still without membership until it is provisioned.
/// </para>
/// Memory is bounded by the number of channels (a provisioned-or-not flag), never by
/// messages. Find the channels to provision with
/// <see cref="ChannelsWithoutMembership"/> and provision each via <c>AddChannelParticipant</c>.
/// </summary>
[EventHandler]
public class ChannelMembershipCoverageModel : IEventHandler, ITypeRegister {
    /// <summary>
    /// false means the channel is defined but has no membership record yet; true means provisioned.
    /// The counts and the list are recomputed from this map on every read.
    /// </summary>
    private readonly ConcurrentDictionary<ChannelId, bool> _provisionedByChannelId = new();

    /// <summary>Channels with at least one participant provisioned.</summary>
    public int Provisioned => _provisionedByChannelId.Count(x => x.Value);

    /// <summary>Channels with NO membership record — the ones that read as unrestricted.</summary>
    public int WithoutMembership => _provisionedByChannelId.Count(x => !x.Value);

    /// <summary>The channels still lacking membership, as typed channel IDs for provisioning.</summary>
    public IReadOnlyCollection<ChannelId> ChannelsWithoutMembership =>
        _provisionedByChannelId.Where(x => !x.Value).Select(x => x.Key).ToList();

    /// <summary>One-line audit summary.</summary>
    public string Describe() =>
        WithoutMembership == 0
            ? $"chat: all {Provisioned} channel(s) have a membership record."
            : $"chat: {WithoutMembership} of {Provisioned + WithoutMembership} channel(s) have NO membership record — " +
              "sends on them are not participant-checked. Backfill with AddChannelParticipant, then " +
              "set ChatServerOptions.RefuseSendsOnChannelsWithoutMembership = true.";

    Task Given(Metadata m, ChannelDefined ev) {
        var channelId = m.StreamId<ChannelId>();
        // TryAdd never overwrites, so a channel whose provisioning event was handled before its
        // definition stays true.
        _provisionedByChannelId.TryAdd(channelId, false); // exists, no record yet
        return Task.CompletedTask;
    }

    Task Given(Metadata m, ChannelMembershipProvisioned ev) {
        // Overwrites unconditionally, so a channel provisioned before its ChannelDefined, or
        // without one, still counts as provisioned. Both handlers key by stream ID, so both
        // streams must yield the same ChannelId.
        _provisionedByChannelId[m.StreamId<ChannelId>()] = true;
        return Task.CompletedTask;
    }

    Task IEventHandler.Handle(Metadata m, object ev) => Given(m, ev);

    public async Task Given(Metadata m, object ev) {
        switch (ev) {
            case ChannelDefined c: await Given(m, c); break;
            case ChannelMembershipProvisioned e: await Given(m, e); break;
            // Only the types listed in Types are expected here; any other event throws.
            default: throw new ArgumentException("Unknown event type", ev.GetType().Name);
        }
    }

    /// <summary>
    /// Keep this list in step with the switch above.
    /// </summary>
    static IEnumerable<Type> ITypeRegister.Types => [typeof(ChannelDefined), typeof(ChannelMembershipProvisioned)];
}
