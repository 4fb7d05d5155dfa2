/*
 * Holds two value-equal pair types, a collection that raises an event for each item added or
 * removed, and a selector that picks a firewall provider. SyncItems brings the collection in line
 * with a new array, and it does so through Add and Remove. Those calls reach InsertItem and
 * RemoveItem, which raise OnItemCollectionChanged with kind 0 for an added item and kind 1 for a
 * removed one. FirewallSession.GetInstance turns the integer from GetProviderKind into a provider.
 */
using System;
using System.Linq;
using System.Collections.Generic;

internal sealed class Pair<TFirst, TSecond>
{
    readonly TFirst first;
    readonly TSecond second;
    public TFirst First()
        => this.first;
    public TSecond Second()
        => this.second;
    public Pair(TFirst first, TSecond second)
    {
        this.first = first;
        this.second = second;
    }
    /// <summary>
    /// Both components are compared with their default comparers, so null components match each
    /// other, and a null argument or another generic instantiation gives false.
    /// </summary>
    public override bool Equals(object value)
    {
        var other = value as Pair<TFirst, TSecond>;
        if (other == null)
            return false;

        return EqualityComparer<TFirst>.Default.Equals(this.first, other.first)
            && EqualityComparer<TSecond>.Default.Equals(this.second, other.second);
    }
    /// <summary>
    /// The seed is multiplied and added with each component hash in order, so swapping the two
    /// values usually changes the result. A null component adds 0.
    /// </summary>
    public override int GetHashCode()
    {
        var hash = 1222754020;
        hash = (hash * -1521134295) + EqualityComparer<TFirst>.Default.GetHashCode(this.first);
        hash = (hash * -1521134295) + EqualityComparer<TSecond>.Default.GetHashCode(this.second);
        return hash;
    }
    /// <summary>
    /// A null component is formatted as an empty string.
    /// </summary>
    public override string ToString()
        => String.Format(null, "{{ Item = {0}, HashCode = {1} }}", this.first?.ToString(), this.second?.ToString());
}
/// <summary>
/// Uses the same equality and hashing scheme as Pair with a different seed, so equal values of the
/// two types usually hash differently.
/// </summary>
internal sealed class ValueDelta<TPort, TGroup>
{
    readonly TPort portNumber;
    readonly TGroup groupId;

    public TPort PortNumber()
        => this.portNumber;
    public TGroup GroupId()
        => this.groupId;
    public ValueDelta(TPort portNumber, TGroup groupId)
    {
        this.portNumber = portNumber;
        this.groupId = groupId;
    }
    public override bool Equals(object value)
    {
        var other = value as ValueDelta<TPort, TGroup>;
        if (other == null)
            return false;

        return EqualityComparer<TPort>.Default.Equals(this.portNumber, other.portNumber)
            && EqualityComparer<TGroup>.Default.Equals(this.groupId, other.groupId);
    }
    public override int GetHashCode()
    {
        var hash = -98080158;
        hash = (hash * -1521134295) + EqualityComparer<TPort>.Default.GetHashCode(this.portNumber);
        hash = (hash * -1521134295) + EqualityComparer<TGroup>.Default.GetHashCode(this.groupId);
        return hash;
    }
    public override string ToString()
        => String.Format(null, "{{ PortNumber = {0}, GroupId = {1} }}", this.portNumber?.ToString(), this.groupId?.ToString());
}
internal sealed class NotifyingCollection<T> : System.Collections.ObjectModel.Collection<T>
{
    event System.EventHandler<CollectionChange<T>> OnItemCollectionChanged;
    /// <summary>
    /// Lock-free subscribe: the new delegate is stored only if the field still holds the value just
    /// read, and otherwise the loop retries. Handlers added by concurrent callers are therefore not
    /// lost.
    /// </summary>
    public void SubscribeChanged(System.EventHandler<CollectionChange<T>> handler)
    {
        System.EventHandler<CollectionChange<T>> combined = default;
        System.EventHandler<CollectionChange<T>> current;
        do
        {
            current = this.OnItemCollectionChanged;
            combined = (System.EventHandler<CollectionChange<T>>)
                System.Delegate.Combine(current, handler);
        }
        while (System.Threading.Interlocked.CompareExchange(
            ref this.OnItemCollectionChanged, combined, current) != current
        );
    }
    /// <summary>
    /// Uses the same compare-and-retry loop as subscribe. Removing a handler that is not subscribed
    /// leaves the list unchanged.
    /// </summary>
    public void UnsubscribeChanged(System.EventHandler<CollectionChange<T>> handler)
    {
        System.EventHandler<CollectionChange<T>> remaining = default;
        System.EventHandler<CollectionChange<T>> current;
        do
        {
            current = this.OnItemCollectionChanged;
            remaining = (System.EventHandler<CollectionChange<T>>)
                System.Delegate.Remove(current, handler);
        }
        while (System.Threading.Interlocked.CompareExchange(
            ref this.OnItemCollectionChanged, remaining, current) != current
        );
    }
    readonly object syncRoot = new object();
    /// <summary>
    /// Items are matched by GetHashCode alone, not Equals. Example: contents {A(hash 1), B(hash 2)}
    /// and items {B2(hash 2), C(hash 3)} add C and remove A, while B stays because its hash matches
    /// B2. Every item must be non-null, because each one is hashed.
    /// </summary>
    public void SyncItems(
        T[] items
    )
    {
        lock (this.syncRoot)
        {
            // Both snapshots are taken before any change, so items added below are never counted
            // as candidates for removal.
            var oldPairs = this
                .Select(item => new Pair<T, int>(item, item.GetHashCode()))
                .ToArray();

            var newPairs = items
                .Select(item => new Pair<T, int>(item, item.GetHashCode()))
                .ToArray();

            foreach (var added in newPairs
                .Where(pair => oldPairs.All(x => x.Second() != pair.Second()))
                .Select(pair => pair.First()))
            {
                this.Add(added);
            }

            foreach (var removed in oldPairs
                .Where(pair => newPairs.All(x => x.Second() != pair.Second()))
                .Select(pair => pair.First()))
            {
                // Remove deletes only the first Equals match, and it raises a removal event
                // through RemoveItem.
                this.Remove(removed);
            }
        }
    }

    protected override void ClearItems()
    {
        // The items are copied before the base class clears them, so each one can still be
        // reported as removed afterwards.
        var removedItems = this.ToArray();

        base.ClearItems();

        for (
            var index = 0;
            index < removedItems.Length;
            index++
        )
        {
            var removed = removedItems[index];

            this.OnItemCollectionChanged?.Invoke(
                this,
                new CollectionChange<T>(1, removed)
            );
        }
    }
    protected override void InsertItem(int index, T item)
    {
        base.InsertItem(index, item);

        this.OnItemCollectionChanged?.Invoke(
            this,
            new CollectionChange<T>(0, item)
        );
    }
    protected override void RemoveItem(int index)
    {
        var removed = this.Items[index];

        base.RemoveItem(index);

        this.OnItemCollectionChanged?.Invoke(
            this,
            new CollectionChange<T>(1, removed)
        );
    }
    /// <summary>
    /// A replacement is reported as a removal of the old item followed by an addition of the new
    /// one.
    /// </summary>
    protected override void SetItem(int index, T item)
    {
        var removed = this.Items[index];

        base.SetItem(index, item);

        this.OnItemCollectionChanged?.Invoke(
            this,
            new CollectionChange<T>(1, removed)
        );

        this.OnItemCollectionChanged?.Invoke(
            this,
            new CollectionChange<T>(0, item)
        );
    }
}
/// <summary>
/// Kind 0 marks an added item and kind 1 a removed one, as the collection above raises them.
/// </summary>
internal sealed class CollectionChange<T> :
 System.EventArgs
{
    readonly int kind;
    readonly T item;

    public CollectionChange(int kind, T item)
    {
        this.kind = kind;
        this.item = item;
    }
    public int Kind()
        => this.kind;
    public T Item()
        => this.item;
}
internal static class FirewallSession
{
    public static FirewallProvider GetInstance()
    {
        // Kind 2 gives the managed provider, kinds 3 to 5 all give the local provider, and kind 1
        // gives the first active registered provider. Kind 0 reaches the throw. So does kind 1
        // when no registered provider is active by the time the loop runs.
        var kind = FirewallSession.GetProviderKind();
        switch (kind)
        {
            case 2:
                return ManagedFirewallProvider.GetInstance();
            case 3:
                return LocalFirewallProvider.GetInstance();
            case 4:
                return LocalFirewallProvider.GetInstance();
            case 5:
                return LocalFirewallProvider.GetInstance();
            case 1:
                foreach (var provider in FirewallSession.providers)
                    if (provider.IsActive)
                        return provider;
                break;
        }
        throw new NotSupportedException();
    }
    /// <summary>
    /// Checks run in this order: any active registered provider gives 1. An enabled local provider
    /// gives 5 if the service is installed, 4 if the product is installed, and 3 otherwise. An
    /// enabled managed provider gives 2, and 0 means none of these applied.
    /// </summary>
    public static int GetProviderKind()
    {
        foreach (var provider in FirewallSession.providers)
            if (provider.IsActive)
                return 1;

        if (LocalFirewallProvider.GetInstance().IsEnabled)
        {
            if (FirewallService.IsInstalled())
                return 5;
            else if (FirewallProduct.IsInstalled())
                return 4;
            else
                return 3;
        }

        if (ManagedFirewallProvider.GetInstance().IsEnabled)
            return 2;

        return 0;
    }
    static readonly List<FirewallProvider> providers = new List<FirewallProvider>();
}
