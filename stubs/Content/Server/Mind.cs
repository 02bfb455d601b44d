// Stand-in for the base game's server minds: Content.Server.Mind (a mind visits another body and comes back).
using Content.Shared.Mind;
using Robust.Server.Player;

namespace Content.Server.Mind;

public sealed class MindSystem : SharedMindSystem
{
    [Dependency] private readonly IPlayerManager _players = default!;

    /// <summary>The player goes into the entity; the mind's own body stays where it is.</summary>
    public void Visit(EntityUid mindId, EntityUid entity, MindComponent? mind = null)
    {
        if (!Resolve(mindId, ref mind))
            return;
        mind.VisitingEntity = entity;
        if (_players.TryGetSessionById(mind.UserId, out var session))
            _players.SetAttachedEntity(session, entity);
    }

    /// <summary>The player goes back to the mind's own body.</summary>
    public void UnVisit(EntityUid mindId, MindComponent? mind = null)
    {
        if (!Resolve(mindId, ref mind) || mind.VisitingEntity == null)
            return;
        mind.VisitingEntity = null;
        if (_players.TryGetSessionById(mind.UserId, out var session))
            _players.SetAttachedEntity(session, mind.OwnedEntity is { } owned && Exists(owned) ? owned : null);
    }
}
