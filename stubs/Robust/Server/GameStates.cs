// Stand-in for the engine's PVS overrides: Robust.Server.GameStates. Nothing is streamed; each player's overrides are kept.
using Robust.Shared.GameObjects;
using Robust.Shared.Player;

namespace Robust.Server.GameStates;

/// <summary>Entities a player receives wherever they are, until the override is removed.</summary>
public sealed class PvsOverrideSystem : EntitySystem
{
    public readonly Dictionary<ICommonSession, HashSet<EntityUid>> SessionOverrides = new();

    /// <summary>Entities every player receives.</summary>
    public readonly HashSet<EntityUid> GlobalOverrides = new();

    public void AddGlobalOverride(EntityUid uid) => GlobalOverrides.Add(uid);

    public void RemoveGlobalOverride(EntityUid uid) => GlobalOverrides.Remove(uid);

    public void AddSessionOverride(EntityUid uid, ICommonSession session)
    {
        if (!SessionOverrides.TryGetValue(session, out var set))
            SessionOverrides[session] = set = new();
        set.Add(uid);
    }

    public void RemoveSessionOverride(EntityUid uid, ICommonSession session)
    {
        if (SessionOverrides.TryGetValue(session, out var set))
            set.Remove(uid);
    }
}
