// Stand-in for the base game's hands: Content.Shared.Hands. What is picked up leaves the container it was in.
using Content.Shared.Hands.Components;
using Robust.Shared.Map;

namespace Content.Shared.Hands.Components
{
    [RegisterComponent]
    public sealed partial class HandsComponent : Component
    {
        /// <summary>The hands' names, in order.</summary>
        [DataField]
        public List<string> SortedHands = new();

        /// <summary>What each hand holds.</summary>
        [ViewVariables]
        public Dictionary<string, EntityUid?> Hands = new();

        public string? ActiveHandId;
        public int Count => SortedHands.Count;
    }
}

namespace Content.Shared.Hands.EntitySystems
{
    public class SharedHandsSystem : EntitySystem
    {
        [Dependency] private readonly SharedTransformSystem _transform = default!;
        [Dependency] private readonly Robust.Shared.Containers.SharedContainerSystem _container = default!;

        public override void Initialize()
        {
            base.Initialize();
            SubscribeLocalEvent<HandsComponent, ComponentInit>(OnInit);
            SubscribeLocalEvent<EntityTerminatingEvent>(OnTerminating);
        }

        /// <summary>A deleted entity leaves the hand that held it.</summary>
        private void OnTerminating(ref EntityTerminatingEvent args) => RemoveHeld(args.Entity.Owner);

        private void OnInit(Entity<HandsComponent> ent, ref ComponentInit args)
        {
            foreach (var hand in ent.Comp.SortedHands)
                ent.Comp.Hands.TryAdd(hand, null);
            ent.Comp.ActiveHandId ??= ent.Comp.SortedHands.FirstOrDefault();
        }

        public EntityUid? GetActiveItem(Entity<HandsComponent?> ent)
            => TryComp(ent, out HandsComponent? hands) && hands.ActiveHandId is { } hand ? GetHeldItem(ent.Owner, hand) : null;

        public EntityUid? GetHeldItem(EntityUid uid, string hand)
            => TryComp(uid, out HandsComponent? hands) && hands.Hands.GetValueOrDefault(hand) is { } held && Exists(held) ? held : null;

        /// <summary>Empties the hand that holds the entity, if one does.</summary>
        public void RemoveHeld(EntityUid entity)
        {
            var query = EntityQueryEnumerator<HandsComponent>();
            while (query.MoveNext(out _, out var hands))
            {
                foreach (var hand in hands.Hands.Where(h => h.Value == entity).Select(h => h.Key).ToList())
                    hands.Hands[hand] = null;
            }
        }

        public bool IsHolding(Entity<HandsComponent?> ent, EntityUid? entity) => IsHolding(ent, entity, out _);

        /// <summary>Drops what the active hand holds where the holder stands.</summary>
        public bool TryDrop(Entity<HandsComponent?> ent, EntityCoordinates? targetDropLocation = null, bool checkActionBlocker = true)
            => GetActiveItem(ent) is { } held && TryDrop(ent, held, targetDropLocation, checkActionBlocker);

        /// <summary>Drops the held entity, where the holder stands or at the location.</summary>
        public bool TryDrop(Entity<HandsComponent?> ent, EntityUid entity, EntityCoordinates? targetDropLocation = null, bool checkActionBlocker = true)
        {
            // checkActionBlocker is ignored in this stub, and no unequip events are raised. The
            // base game first checks whether the holder may drop the item and raises those events
            // when the hand is emptied.
            if (!IsHolding(ent, entity, out var hand))
                return false;
            ent.Comp ??= Comp<HandsComponent>(ent);
            ent.Comp.Hands[hand!] = null;
            _transform.SetCoordinates(entity, targetDropLocation ?? _transform.GetMoverCoordinates(ent));
            Dirty(ent, ent.Comp);
            return true;
        }

        /// <summary>Drops what the named hand holds.</summary>
        public bool TryDrop(Entity<HandsComponent?> ent, string handId, EntityCoordinates? targetDropLocation = null, bool checkActionBlocker = true)
            => GetHeldItem(ent, handId) is { } held && TryDrop(ent, held, targetDropLocation, checkActionBlocker);

        /// <summary>Picks the entity up into a free hand.</summary>
        public bool TryPickup(EntityUid uid, EntityUid entity, string? handId = null, bool checkActionBlocker = true, bool animateUser = false, bool animate = true, HandsComponent? handsComp = null)
            => TryPickupAnyHand(uid, entity, checkActionBlocker, animateUser, animate, handsComp);

        public bool IsHolding(Entity<HandsComponent?> ent, EntityUid? entity, out string? inHand)
        {
            inHand = null;
            var hands = ent.Comp;
            if (entity == null || !Resolve(ent, ref hands, false))
                return false;
            foreach (var hand in hands.Hands.Keys)
            {
                if (Held((ent.Owner, hands), hand) == entity)
                {
                    inHand = hand;
                    return true;
                }
            }

            return false;
        }

        /// <summary>What the hand holds, if the item is still on the holder and not since put somewhere else.</summary>
        private EntityUid? Held(Entity<HandsComponent> ent, string hand)
            => ent.Comp.Hands.GetValueOrDefault(hand) is { } held && Exists(held) && Transform(held).ParentUid == ent.Owner ? held : null;

        /// <summary>What the entity holds: items still in its hands, not since put somewhere else.</summary>
        public IEnumerable<EntityUid> EnumerateHeld(Entity<HandsComponent?> ent)
        {
            var hands = ent.Comp;
            if (!Resolve(ent, ref hands, false))
                yield break;
            foreach (var hand in hands.SortedHands)
            {
                if (Held((ent.Owner, hands), hand) is { } held)
                    yield return held;
            }
        }

        public bool TryGetEmptyHand(Entity<HandsComponent?> ent, out string? emptyHand)
        {
            emptyHand = null;
            var hands = ent.Comp;
            if (!Resolve(ent, ref hands, false))
                return false;
            foreach (var hand in hands.SortedHands)
            {
                if (Held((ent.Owner, hands), hand) == null)
                {
                    emptyHand = hand;
                    return true;
                }
            }

            return false;
        }

        public int CountFreeHands(Entity<HandsComponent?> ent)
        {
            var hands = ent.Comp;
            if (!Resolve(ent, ref hands, false))
                return 0;
            return hands.SortedHands.Count(hand => Held((ent.Owner, hands), hand) == null);
        }

        /// <summary>Into a free hand, or else dropped where the user stands.</summary>
        public void PickupOrDrop(EntityUid? uid, EntityUid entity, bool checkActionBlocker = true, bool animateUser = false,
            bool animate = true, HandsComponent? handsComp = null)
        {
            if (uid == null || !TryPickupAnyHand(uid.Value, entity, checkActionBlocker, animateUser, animate, handsComp))
                _transform.SetCoordinates(entity, uid is { } user ? _transform.GetMoverCoordinates(user) : Transform(entity).Coordinates);
        }

        /// <summary>Puts the entity in the first empty hand; it then moves with the holder.</summary>
        public bool TryPickupAnyHand(EntityUid uid, EntityUid entity, bool checkActionBlocker = true,
            bool animateUser = false, bool animate = true, HandsComponent? handsComp = null)
        {
            // In this stub a pickup only records the item in the Hands dictionary and moves it
            // onto the holder's coordinates. The action-blocker and pickup-attempt checks are
            // skipped. In the base game, each hand is a container the item is inserted into, and
            // those checks decide whether the pickup may happen at all.
            if (!Resolve(uid, ref handsComp, false) || !Exists(entity) ||
                !TryGetEmptyHand((uid, handsComp), out var hand) ||
                _container.TryGetContainingContainer(entity, out var from) && !_container.Remove(entity, from, reparent: false))
                return false;
            handsComp.Hands[hand!] = entity;
            _transform.SetCoordinates(entity, new EntityCoordinates(uid, System.Numerics.Vector2.Zero));
            Dirty(uid, handsComp);
            return true;
        }
    }
}

namespace Content.Shared.Hands
{
    /// <summary>Raised on an item when it leaves a hand.</summary>
    public sealed class GotUnequippedHandEvent(EntityUid user, EntityUid unequipped) : EntityEventArgs
    {
        public readonly EntityUid User = user;
        public readonly EntityUid Unequipped = unequipped;
    }
}
