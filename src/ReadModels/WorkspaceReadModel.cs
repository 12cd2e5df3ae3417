/*
 * Keeps an in-memory index of workspaces by id, built from WorkspaceDefined events whose stream id
 * is the workspace id. Each event creates the entry if needed and sets its name. The model then
 * signals a change to the whole Workspaces collection, while each entity signals its own Name
 * changes.
 */
using System.Collections.Concurrent;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using EvraNix.Chat.Events;
using MicroPlumberd;

namespace EvraNix.Chat.ReadModels;

public class WorkspaceEntity  : INotifyPropertyChanged 
{
    public WorkspaceId Id { get; init; }    
    
    private string _name = string.Empty;
    public string Name
    {
        get => _name;
        set => this.SetField( ref _name, value);
    }
    
    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    protected bool SetField<T>(ref T field, T value, [CallerMemberName] string? propertyName = null)
    {
        // An equal value returns false without raising the event, so re-applying the same name
        // stays silent.
        if (EqualityComparer<T>.Default.Equals(field, value)) return false;
        field = value;
        OnPropertyChanged(propertyName);
        return true;
    }
}

[EventHandler]
[OutputStream("Workspace")]
public partial class WorkspaceReadModel : INotifyPropertyChanged
{
    private readonly ConcurrentDictionary<WorkspaceId, WorkspaceEntity> _indexById = new();
    public IReadOnlyDictionary<WorkspaceId, WorkspaceEntity> Workspaces => _indexById;

    /// <summary>
    /// Returns null for an unknown id rather than throwing.
    /// </summary>
    public WorkspaceEntity? GetById(WorkspaceId id) => _indexById.TryGetValue(id, out var c) ? c : null;

    private Task Given(Metadata m, WorkspaceDefined ev)
    {
        var id = m.StreamId<WorkspaceId>();

        // GetOrAdd keeps one entity per id, and a repeated definition renames that entity in
        // place, so existing references see the new name.
        _indexById.GetOrAdd(id, _ => new WorkspaceEntity { Id = id }).Name = ev.Name;
        OnPropertyChanged(nameof(Workspaces));
        return Task.CompletedTask;
    }

    public event PropertyChangedEventHandler? PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string? propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
