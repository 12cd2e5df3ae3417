/*
 * A Blazor component that renders one template per item and can subscribe to collection and item
 * change events. OnParametersSet swaps subscriptions only when a different collection instance
 * arrives. Unsubscribe drops both kinds of subscription, and Dispose calls it so that a removed
 * component stops receiving events. The set of observed items is guarded by a lock because change
 * handlers can run on threads other than the renderer's.
 */
using System.Collections.Specialized;
using System.ComponentModel;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

namespace EvraNix.Observable.Blazor;

/// <summary>
/// Renders <see cref="ItemTemplate"/> (or the child content) for each item of <see cref="ItemSource"/>.
/// With <see cref="Track"/> or <see cref="ObserveItems"/> it re-renders when the collection changes; with
/// <see cref="ObserveItems"/> also when an item raises PropertyChanged. Changes may come from another
/// circuit's thread, so the re-render goes through InvokeAsync.
/// </summary>
public class ObservableForEach<T> : ComponentBase, IDisposable
{
    [Parameter] public IEnumerable<T>? ItemSource { get; set; }
    [Parameter] public RenderFragment<T>? ItemTemplate { get; set; }
    [Parameter] public RenderFragment<T>? ChildContent { get; set; }
    [Parameter] public bool Track { get; set; }
    [Parameter] public bool ObserveItems { get; set; }

    /// <summary>
    /// The collection currently subscribed to. It is compared by reference, so a re-render that
    /// passes the same instance keeps its subscriptions.
    /// </summary>
    private IEnumerable<T>? _subscribed;
    /// <summary>
    /// Items currently hooked for PropertyChanged. The set is also the lock object for every change
    /// to it.
    /// </summary>
    private readonly HashSet<INotifyPropertyChanged> _observedItems = new();

    protected override void OnParametersSet()
    {
        if (ReferenceEquals(_subscribed, ItemSource)) return;
        Unsubscribe();
        _subscribed = ItemSource;
        // The flags are read only when a new collection instance arrives. Switching Track or
        // ObserveItems on later with the same collection subscribes nothing until a different
        // instance is passed.
        if ((Track || ObserveItems) && ItemSource is INotifyCollectionChanged collection)
            collection.CollectionChanged += OnCollectionChanged;
        ObserveCurrentItems();
    }

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        var template = ItemTemplate ?? ChildContent;
        if (ItemSource is null || template is null) return;
        // The loop runs over a copy made by ToList, so the templates render from a fixed list even
        // if the source changes meanwhile.
        foreach (var item in ItemSource.ToList())
            builder.AddContent(0, template(item));
    }

    private void OnCollectionChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Items that were added or removed are hooked or unhooked before the re-render is queued.
        ObserveCurrentItems();
        _ = InvokeAsync(StateHasChanged);
    }

    private void OnItemChanged(object? sender, PropertyChangedEventArgs e) => _ = InvokeAsync(StateHasChanged);

    private void ObserveCurrentItems()
    {
        if (!ObserveItems || ItemSource is null) return;
        lock (_observedItems)
        {
            // Example: with {a, b} observed and the source now {b, c}, a is unhooked and removed,
            // c is added and hooked, and b keeps its single subscription.
            var current = ItemSource.OfType<INotifyPropertyChanged>().ToHashSet();
            foreach (var gone in _observedItems.Except(current).ToList())
            {
                gone.PropertyChanged -= OnItemChanged;
                _observedItems.Remove(gone);
            }
            // HashSet.Add returns false for items already observed, so Where keeps only new items
            // and no item is subscribed twice.
            foreach (var added in current.Where(_observedItems.Add))
                added.PropertyChanged += OnItemChanged;
        }
    }

    private void Unsubscribe()
    {
        // Removing a handler that was never added does nothing, so this also runs when tracking
        // was off.
        if (_subscribed is INotifyCollectionChanged collection)
            collection.CollectionChanged -= OnCollectionChanged;
        lock (_observedItems)
        {
            foreach (var item in _observedItems)
                item.PropertyChanged -= OnItemChanged;
            _observedItems.Clear();
        }
    }

    public void Dispose() => Unsubscribe();
}
