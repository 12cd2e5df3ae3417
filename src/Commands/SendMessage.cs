namespace EvraNix.Chat.Commands;

public record SendMessage
{
    /// <summary>
    /// New for every command unless set; it becomes the message id when <see cref="MessageId"/> is not given.
    /// </summary>
    public Guid Id { get; init; } = Guid.NewGuid();
    public Guid? MessageId { get; init; }
    public ChannelId ChannelId { get; init; }
    public ParticipantId SenderId { get; init; }
    public Markdown Content { get; init; } = string.Empty;
}
