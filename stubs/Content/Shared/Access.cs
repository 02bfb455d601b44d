// Stand-in for the base game's access and ID cards: Content.Shared.Access.Components.
namespace Content.Shared.Access.Components
{
    /// <summary>Holds the access an entity grants.</summary>
    [RegisterComponent]
    public sealed partial class AccessComponent : Component
    {
        [DataField]
        public HashSet<string> Tags = new();
    }

    [RegisterComponent]
    public sealed partial class IdCardComponent : Component
    {
        [DataField]
        public string? FullName;
    }

    /// <summary>Lets through only those holding one of its access tags; none set lets anyone through.</summary>
    [RegisterComponent]
    public sealed partial class AccessReaderComponent : Component
    {
        [DataField]
        public HashSet<string> Access = new();
    }
}

namespace Content.Shared.Access.Systems
{
    using Content.Shared.Access.Components;
    using Content.Shared.Hands.EntitySystems;

    /// <summary>Access from what an entity is and holds.</summary>
    public sealed class AccessReaderSystem : EntitySystem
    {
        [Dependency] private readonly SharedHandsSystem _hands = default!;

        /// <summary>The entity itself and what it holds.</summary>
        public HashSet<EntityUid> FindPotentialAccessItems(EntityUid user)
        {
            var items = new HashSet<EntityUid> { user };
            foreach (var held in _hands.EnumerateHeld(user))
                items.Add(held);
            return items;
        }

        public ICollection<string> FindAccessTags(EntityUid user, HashSet<EntityUid>? items = null)
        {
            var tags = new HashSet<string>();
            foreach (var item in items ?? FindPotentialAccessItems(user))
            {
                if (TryComp<AccessComponent>(item, out var access))
                    tags.UnionWith(access.Tags);
            }
            return tags;
        }

        /// <summary>Station records are not kept here, so no keys are found.</summary>
        public bool FindStationRecordKeys(EntityUid user, out ICollection<string> recordKeys, HashSet<EntityUid>? items = null)
        {
            recordKeys = new List<string>();
            return false;
        }

        public bool IsAllowed(ICollection<string> access, ICollection<string> stationKeys, EntityUid target, AccessReaderComponent reader)
            => reader.Access.Count == 0 || reader.Access.Overlaps(access);
    }

    public sealed class SharedIdCardSystem : EntitySystem
    {
        [Dependency] private readonly AccessReaderSystem _access = default!;

        /// <summary>An ID card the entity is or holds.</summary>
        public bool TryFindIdCard(EntityUid uid, out Entity<IdCardComponent> idCard)
        {
            foreach (var item in _access.FindPotentialAccessItems(uid))
            {
                if (TryComp<IdCardComponent>(item, out var card))
                {
                    idCard = (item, card);
                    return true;
                }
            }
            idCard = default;
            return false;
        }
    }
}
