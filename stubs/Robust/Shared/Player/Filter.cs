// Stand-in for the engine's recipient filter: Robust.Shared.Player.
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;

namespace Robust.Shared.Player;

public sealed class Filter
{
    private readonly HashSet<ICommonSession> _recipients = new();

    public IEnumerable<ICommonSession> Recipients => _recipients;
    public int Count => _recipients.Count;

    private static IEnumerable<ICommonSession> InGame()
        => IoCManager.Resolve<ISharedPlayerManager>().Sessions.Where(s => s.Status == Robust.Shared.Enums.SessionStatus.InGame);

    public static Filter Empty() => new();

    public static Filter Broadcast() => Empty().AddPlayers(InGame());

    public static Filter SinglePlayer(ICommonSession player) => Empty().AddPlayer(player);

    public static Filter Entities(params EntityUid[] entities)
        => Empty().AddPlayers(InGame().Where(s => s.AttachedEntity is { } e && entities.Contains(e)));

    /// <summary>Everyone whose entity is on the same map; there is no view range here.</summary>
    public static Filter Pvs(EntityUid origin, float rangeMultiplier = 2f, IEntityManager? entityManager = null)
    {
        // rangeMultiplier is never read, so every in-game player whose entity exists on the
        // origin's map is kept, however far away; the engine's Pvs scales its view range by it.
        entityManager ??= IoCManager.Resolve<IEntityManager>();
        var map = entityManager.GetComponent<TransformComponent>(origin).MapID;
        return Empty().AddPlayers(InGame().Where(s => s.AttachedEntity is { } e && entityManager.EntityExists(e) &&
                                                      entityManager.GetComponent<TransformComponent>(e).MapID == map));
    }

    public static Filter PvsExcept(EntityUid origin, float rangeMultiplier = 2f, IEntityManager? entityManager = null)
        => Pvs(origin, rangeMultiplier, entityManager).RemoveWhereAttachedEntity(e => e == origin);

    public Filter AddPlayer(ICommonSession player)
    {
        _recipients.Add(player);
        return this;
    }

    public Filter AddPlayers(IEnumerable<ICommonSession> players)
    {
        _recipients.UnionWith(players);
        return this;
    }

    public Filter RemovePlayer(ICommonSession player)
    {
        _recipients.Remove(player);
        return this;
    }

    public Filter RemoveWhereAttachedEntity(Predicate<EntityUid> predicate)
    {
        _recipients.RemoveWhere(s => s.AttachedEntity is { } e && predicate(e));
        return this;
    }
}
