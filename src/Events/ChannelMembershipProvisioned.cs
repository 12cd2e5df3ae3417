namespace EvraNix.Chat.Events;

/// <summary>Marks a channel's membership stream as provisioned, with or without participants.</summary>
public record ChannelMembershipProvisioned;
