// Stand-in for the engine's entity ids and handles: Robust.Shared.GameObjects.
using System.Diagnostics.CodeAnalysis;

namespace Robust.Shared.GameObjects;

[Serializable]
public readonly record struct EntityUid(int Id) : IComparable<EntityUid>
{
    public static readonly EntityUid Invalid = new(0);
    public bool Valid => Id > 0;
    public bool IsValid() => Id > 0;
    public int CompareTo(EntityUid other) => Id.CompareTo(other.Id);
    public override string ToString() => Id.ToString();
}

[Serializable]
public readonly record struct NetEntity(int Id) : IComparable<NetEntity>
{
    public static readonly NetEntity Invalid = new(0);
    public bool Valid => Id > 0;
    public bool IsValid() => Id > 0;
    public int CompareTo(NetEntity other) => Id.CompareTo(other.Id);
    public override string ToString() => Id.ToString();

    /// <summary>A network id as the console writes it, the number alone.</summary>
    public static bool TryParse(string text, out NetEntity entity)
    {
        // Only a bare integer parses here: "42" gives NetEntity(42), and a failed parse gives
        // Invalid. The engine's parser also reads the "c" prefix of client-side entities, which
        // fails here.
        var ok = int.TryParse(text, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var id);
        entity = new NetEntity(ok ? id : 0);
        return ok;
    }
}

public record struct Entity<T>(EntityUid Owner, T Comp) where T : IComponent?
{
    // Fields, so a resolve can fill the component in place.
    public EntityUid Owner = Owner;
    public T Comp = Comp;

    public static implicit operator EntityUid(Entity<T> ent) => ent.Owner;
    public static implicit operator Entity<T>((EntityUid Owner, T Comp) tuple) => new(tuple.Owner, tuple.Comp);
    public static implicit operator Entity<T?>(EntityUid uid) => new(uid, default);
    public static implicit operator (EntityUid, T)(Entity<T> ent) => (ent.Owner, ent.Comp);
    public static implicit operator T(Entity<T> ent) => ent.Comp;
    public void Deconstruct(out EntityUid owner, out T comp) => (owner, comp) = (Owner, Comp);
    public Entity<T?> AsNullable() => new(Owner, Comp);
}

/// <summary>
/// Comp1 and Comp2 are positional properties here, where the engine's multi-component Entity types
/// use fields as Entity&lt;T&gt; does, so they can't be filled in place by ref.
/// </summary>
public record struct Entity<T1, T2>(EntityUid Owner, T1 Comp1, T2 Comp2) where T1 : IComponent? where T2 : IComponent?
{
    public static implicit operator EntityUid(Entity<T1, T2> ent) => ent.Owner;
    public static implicit operator Entity<T1, T2>((EntityUid, T1, T2) tuple) => new(tuple.Item1, tuple.Item2, tuple.Item3);
    public static implicit operator Entity<T1?, T2?>(EntityUid uid) => new(uid, default, default);
    public static implicit operator Entity<T1>(Entity<T1, T2> ent) => new(ent.Owner, ent.Comp1);
    public void Deconstruct(out EntityUid owner, out T1 comp1, out T2 comp2) => (owner, comp1, comp2) = (Owner, Comp1, Comp2);
}

public record struct Entity<T1, T2, T3>(EntityUid Owner, T1 Comp1, T2 Comp2, T3 Comp3) where T1 : IComponent? where T2 : IComponent? where T3 : IComponent?
{
    public static implicit operator EntityUid(Entity<T1, T2, T3> ent) => ent.Owner;
    public static implicit operator Entity<T1, T2, T3>((EntityUid, T1, T2, T3) tuple) => new(tuple.Item1, tuple.Item2, tuple.Item3, tuple.Item4);
    public static implicit operator Entity<T1?, T2?, T3?>(EntityUid uid) => new(uid, default, default, default);
    public void Deconstruct(out EntityUid owner, out T1 comp1, out T2 comp2, out T3 comp3) => (owner, comp1, comp2, comp3) = (Owner, Comp1, Comp2, Comp3);
}

public static class EntityUidExtensions
{
    public static bool IsValid([NotNullWhen(true)] this EntityUid? uid) => uid is { } u && u.IsValid();
}

/// <summary>Raised on an entity when its map is unpaused, with how long it was paused.</summary>
[ByRefEvent]
public readonly record struct EntityUnpausedEvent(TimeSpan PausedTime);
