/*
 * Immutable chat message record whose only mutable state is IsRead. Setting IsRead to a different
 * value raises PropertyChanged, so bound views can react when ChannelModel handles a MessageRead.
 */
using EvraNix.Chat.Events;
using System.ComponentModel;

namespace EvraNix.Chat.ReadModels;

public record Message : INotifyPropertyChanged
{
    public MessageId Id { get; init; }
    public ParticipantId SenderId { get; init; }
    public Markdown Content { get; init; } = string.Empty;
    public DateTime SentAt { get; init; }
    public MessageId? ReplyTo { get; init; }

    private bool _isRead;
    public bool IsRead
    {
        get => _isRead;
        set => SetField(ref _isRead, value);
    }

    public event PropertyChangedEventHandler? PropertyChanged;
    protected void OnPropertyChanged([System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));

    protected bool SetField<T>(ref T field, T value, [System.Runtime.CompilerServices.CallerMemberName] string? propertyName = null)
    {
        // Assigning the current value returns false and raises no event.
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}
