// Stand-in for the engine's entity queries: Robust.Shared.GameObjects.
using System.Diagnostics.CodeAnalysis;

namespace Robust.Shared.GameObjects;

public readonly struct EntityQuery<T>(EntityManager entities) where T : IComponent
{
    public T GetComponent(EntityUid uid) => entities.GetComponent<T>(uid);
    public T Comp(EntityUid uid) => entities.GetComponent<T>(uid);

    public bool TryGetComponent([NotNullWhen(true)] EntityUid? uid, [NotNullWhen(true)] out T? component)
        => entities.TryGetComponent(uid, out component);

    public bool TryComp([NotNullWhen(true)] EntityUid? uid, [NotNullWhen(true)] out T? component)
        => entities.TryGetComponent(uid, out component);

    public bool HasComponent([NotNullWhen(true)] EntityUid? uid) => entities.HasComponent<T>(uid);
    public bool HasComp([NotNullWhen(true)] EntityUid? uid) => entities.HasComponent<T>(uid);

    /// <summary>
    /// logMissing is ignored, so a missing component fails silently, where the engine logs an
    /// error.
    /// </summary>
    public bool Resolve(EntityUid uid, [NotNullWhen(true)] ref T? component, bool logMissing = true)
    {
        if (component != null)
            return true;
        return entities.TryGetComponent(uid, out component);
    }

    public bool Resolve(ref Entity<T?> entity, bool logMissing = true)
    {
        var comp = entity.Comp;
        var found = Resolve(entity.Owner, ref comp, logMissing);
        entity.Comp = comp;
        return found;
    }
}

/// <summary>
/// Only the component filters entities here, while in the engine this plain query also skips paused
/// entities and only the All form keeps them.
/// </summary>
public struct EntityQueryEnumerator<T>(EntityManager entities, List<EntityUid> uids) : IDisposable where T : IComponent
{
    private int _index;

    public bool MoveNext(out EntityUid uid, [NotNullWhen(true)] out T? comp)
    {
        while (_index < uids.Count)
        {
            uid = uids[_index++];
            if (entities.TryGetComponent(uid, out comp))
                return true;
        }

        uid = default;
        comp = default;
        return false;
    }

    public bool MoveNext([NotNullWhen(true)] out T? comp) => MoveNext(out _, out comp);

    public void Dispose() { }
}

public struct AllEntityQueryEnumerator<T>(EntityManager entities, List<EntityUid> uids) : IDisposable where T : IComponent
{
    private EntityQueryEnumerator<T> _inner = new(entities, uids);

    public bool MoveNext(out EntityUid uid, [NotNullWhen(true)] out T? comp) => _inner.MoveNext(out uid, out comp);
    public bool MoveNext([NotNullWhen(true)] out T? comp) => _inner.MoveNext(out _, out comp);
    public void Dispose() { }
}

public struct EntityQueryEnumerator<T1, T2>(EntityManager entities, List<EntityUid> uids) : IDisposable
    where T1 : IComponent where T2 : IComponent
{
    private int _index;

    public bool MoveNext(out EntityUid uid, [NotNullWhen(true)] out T1? comp1, [NotNullWhen(true)] out T2? comp2)
    {
        while (_index < uids.Count)
        {
            uid = uids[_index++];
            if (entities.TryGetComponent(uid, out comp1) && entities.TryGetComponent(uid, out comp2))
                return true;
        }

        uid = default;
        comp1 = default;
        comp2 = default;
        return false;
    }

    public bool MoveNext([NotNullWhen(true)] out T1? comp1, [NotNullWhen(true)] out T2? comp2) => MoveNext(out _, out comp1, out comp2);

    public void Dispose() { }
}

public struct EntityQueryEnumerator<T1, T2, T3>(EntityManager entities, List<EntityUid> uids) : IDisposable
    where T1 : IComponent where T2 : IComponent where T3 : IComponent
{
    private int _index;

    public bool MoveNext(out EntityUid uid, [NotNullWhen(true)] out T1? comp1, [NotNullWhen(true)] out T2? comp2, [NotNullWhen(true)] out T3? comp3)
    {
        while (_index < uids.Count)
        {
            uid = uids[_index++];
            if (entities.TryGetComponent(uid, out comp1) && entities.TryGetComponent(uid, out comp2) && entities.TryGetComponent(uid, out comp3))
                return true;
        }

        uid = default;
        comp1 = default;
        comp2 = default;
        comp3 = default;
        return false;
    }

    public bool MoveNext([NotNullWhen(true)] out T1? comp1, [NotNullWhen(true)] out T2? comp2, [NotNullWhen(true)] out T3? comp3)
        => MoveNext(out _, out comp1, out comp2, out comp3);

    public void Dispose() { }
}

public struct EntityQueryEnumerator<T1, T2, T3, T4>(EntityManager entities, List<EntityUid> uids) : IDisposable
    where T1 : IComponent where T2 : IComponent where T3 : IComponent where T4 : IComponent
{
    private int _index;

    public bool MoveNext(out EntityUid uid, [NotNullWhen(true)] out T1? comp1, [NotNullWhen(true)] out T2? comp2, [NotNullWhen(true)] out T3? comp3, [NotNullWhen(true)] out T4? comp4)
    {
        while (_index < uids.Count)
        {
            uid = uids[_index++];
            if (entities.TryGetComponent(uid, out comp1) && entities.TryGetComponent(uid, out comp2) && entities.TryGetComponent(uid, out comp3) && entities.TryGetComponent(uid, out comp4))
                return true;
        }

        (uid, comp1, comp2, comp3, comp4) = (default, default, default, default, default);
        return false;
    }

    public void Dispose() { }
}
