/*
 * Keeps a channel's set of participants as an event-sourced aggregate on the ChannelMembership
 * stream. Provision and Add append events, and each Given overload folds an event into the
 * immutable MembershipState. Admits and Participants read that folded state. ITypeRegister lists
 * the two event types.
 */
using System.Collections.Immutable;
using MicroPlumberd;
using EvraNix.Chat.Events;

namespace EvraNix.Chat.Domain;

[OutputStream("ChannelMembership"), Aggregate]
public class ChannelMembershipAggregate(ChannelId id) :
    AggregateBase<ChannelId, ChannelMembershipAggregate.MembershipState>(id),
    IAggregate<ChannelMembershipAggregate>, ITypeRegister {
    public record MembershipState {
        public ImmutableHashSet<ParticipantId> Participants { get; init; } = ImmutableHashSet<ParticipantId>.Empty;
    }

    /// <summary>
    /// Adding a participant who is already in the immutable set returns an equal set.
    /// </summary>
    static MembershipState Given(MembershipState s, ChannelParticipantAdded e) =>
        s with { Participants = s.Participants.Add(e.ParticipantId) };

    /// <summary>
    /// Provisioning changes no state; only its presence in the stream matters.
    /// </summary>
    static MembershipState Given(MembershipState s, ChannelMembershipProvisioned e) => s;

    /// <summary>True once the channel's membership stream has been provisioned.</summary>
    public bool IsProvisioned => Version >= 0;

    public IReadOnlyCollection<ParticipantId> Participants => State.Participants;

    /// <summary>Whether <paramref name="participant"/> may send/receive on this channel.</summary>
    public bool Admits(ParticipantId participant) => State.Participants.Contains(participant);

    public void Provision() {
        // Skips when the stream already holds events or a change is pending, so provisioning is
        // appended once.
        if (Version >= 0 || HasPendingChanges) return;
        AppendPendingChange(new ChannelMembershipProvisioned());
    }

    public void Add(ParticipantId participant) {
        if (State.Participants.Contains(participant)) return; // idempotent
        AppendPendingChange(new ChannelParticipantAdded { ParticipantId = participant });
    }

    /// <summary>
    /// Unrecognised events leave state unchanged instead of throwing.
    /// </summary>
    [AcceptedType(typeof(ChannelParticipantAdded))]
    [AcceptedType(typeof(ChannelMembershipProvisioned))]
    protected override MembershipState Given(MembershipState state, object ev) => ev switch {
        ChannelParticipantAdded c => Given(state, c),
        ChannelMembershipProvisioned e => Given(state, e),
        _ => state
    };

    /// <summary>
    /// The cast throws InvalidCastException when id is not a ChannelId.
    /// </summary>
    public static ChannelMembershipAggregate Empty(object id) => new((ChannelId)id);

    static IEnumerable<Type> ITypeRegister.Types =>
        [typeof(ChannelParticipantAdded), typeof(ChannelMembershipProvisioned)];
}
