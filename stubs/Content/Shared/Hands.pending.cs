// Stand-in for the base game's hands: Content.Shared.Hands. Each hand is a container slot of the holder.
using Robust.Shared.Containers;

namespace Content.Shared.Hands.Components
{
    [RegisterComponent]
    public sealed partial class HandsComponent : Component
    {
        /// <summary>Hand names in order; each is a container slot of the same name.</summary>
        [DataField] public List<string> SortedHands = new();
        public string? ActiveHandId;
        public int Count => SortedHands.Count;
    }
}

namespace Content.Shared.Hands.EntitySystems
{
    using Content.Shared.Hands.Components;

    public class SharedHandsSystem : EntitySystem
    {
        [Dependency] private readonly SharedContainerSystem _container = default!;

        public EntityUid? GetActiveItem(Entity<HandsComponent?> ent)
            => TryComp(ent, out HandsComponent? hands) && hands.ActiveHandId is { } hand ? GetHeldItem(ent.Owner, hand) : null;

        public EntityUid? GetHeldItem(EntityUid uid, string hand)
            => _container.TryGetContainer(uid, hand, out var slot) && slot.ContainedEntities.Count > 0 ? slot.ContainedEntities[0] : null;

        /// <summary>The items in each hand, in hand order.</summary>
        public IEnumerable<EntityUid> EnumerateHeld(Entity<HandsComponent?> ent)
        {
            if (!TryComp(ent, out HandsComponent? hands))
                yield break;
            foreach (var hand in hands.SortedHands)
            {
                if (GetHeldItem(ent.Owner, hand) is { } held)
                    yield return held;
            }
        }
    }
}

namespace Content.Shared.Hands
{
    internal static class NamespaceMarker;
}
