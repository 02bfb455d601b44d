// Stand-in for the base game's minds: Content.Shared.Mind (a mind is an entity; the body it owns points to it).
using System.Diagnostics.CodeAnalysis;
using Content.Shared.Mind.Components;
using Robust.Shared.Network;

namespace Content.Shared.Mind
{
    [RegisterComponent]
    public sealed partial class MindComponent : Component
    {
        public NetUserId? UserId;
        public EntityUid? OwnedEntity;
        public EntityUid? VisitingEntity;
        public EntityUid? CurrentEntity => VisitingEntity ?? OwnedEntity;

        /// <summary>The mind's objective entities.</summary>
        public List<EntityUid> Objectives = new();
    }

    public abstract class SharedMindSystem : EntitySystem
    {
        /// <summary>The mind that the entity holds.</summary>
        public bool TryGetMind(EntityUid uid, out EntityUid mindId, [NotNullWhen(true)] out MindComponent? mind, MindContainerComponent? container, MetaDataComponent? meta)
            => TryGetMind(uid, out mindId, out mind);

        /// <summary>
        /// The overload above comes here and drops the container and meta it is given, so the
        /// container is always looked up again on the entity; the base game uses a container that
        /// is passed in.
        /// </summary>
        public bool TryGetMind(EntityUid uid, out EntityUid mindId, [NotNullWhen(true)] out MindComponent? mind)
        {
            mindId = default;
            mind = null;
            if (!TryComp<MindContainerComponent>(uid, out var container) || container.Mind is not { } id || !TryComp(id, out mind))
                return false;
            mindId = id;
            return true;
        }

        /// <summary>The mind that belongs to the player.</summary>
        public bool TryGetMind(Robust.Shared.Player.ICommonSession? session, out EntityUid mindId, [NotNullWhen(true)] out MindComponent? mind)
        {
            mindId = default;
            mind = null;
            if (session == null || !TryGetMind(session.UserId, out var id, out mind))
                return false;
            mindId = id.Value;
            return true;
        }

        /// <summary>The mind whose user is the player.</summary>
        public bool TryGetMind(NetUserId user, [NotNullWhen(true)] out EntityUid? mindId, [NotNullWhen(true)] out MindComponent? mind)
        {
            var query = EntityQueryEnumerator<MindComponent>();
            while (query.MoveNext(out var uid, out var comp))
            {
                if (comp.UserId != user)
                    continue;
                mindId = uid;
                mind = comp;
                return true;
            }

            mindId = null;
            mind = null;
            return false;
        }
    }
}
