// Stand-in for another fork's organs and wounds: Content.Shared._Shitmed.
using Content.Shared._Shitmed.Medical.Surgery.Wounds.Components;
using Content.Shared.Body.Part;

namespace Content.Shared._Shitmed.Body.Organ
{
    [RegisterComponent]
    public sealed partial class HeartComponent : Component;
}

namespace Content.Shared._Shitmed.Medical.Surgery.Wounds.Components
{
    [RegisterComponent]
    public sealed partial class WoundableComponent : Component
    {
        [DataField]
        public bool CanRemove = true;

        /// <summary>The woundable this one hangs from, such as the arm of a hand.</summary>
        [ViewVariables]
        public EntityUid? ParentWoundable;
    }
}

namespace Content.Shared._Shitmed.Medical.Surgery.Wounds.Systems
{
    public sealed class WoundSystem : EntitySystem
    {
        [Dependency] private readonly SharedTransformSystem _xform = default!;

        /// <summary>Amputates a removable woundable; the part drops where the body stands.</summary>
        public void AmputateWoundableSafely(EntityUid parent, EntityUid part, WoundableComponent? woundable = null)
        {
            if (!Resolve(part, ref woundable) || woundable.ParentWoundable != parent || !woundable.CanRemove)
                return;
            var body = CompOrNull<BodyPartComponent>(part)?.Body;
            AmputateWoundable(parent, part, woundable);
            if (body != null)
                _xform.SetCoordinates(part, _xform.GetMoverCoordinates(body.Value));
        }

        /// <summary>Cuts the woundable off its parent: it and whatever hangs from it leave the body.</summary>
        public void AmputateWoundable(EntityUid parentWoundableEntity, EntityUid woundableEntity, WoundableComponent? woundableComp = null)
        {
            if (!Resolve(woundableEntity, ref woundableComp) || woundableComp.ParentWoundable != parentWoundableEntity)
                return;
            woundableComp.ParentWoundable = null;
            Detach(woundableEntity);
        }

        private void Detach(EntityUid woundable)
        {
            if (TryComp<BodyPartComponent>(woundable, out var part))
                part.Body = null;
            var query = EntityQueryEnumerator<WoundableComponent>();
            var children = new List<EntityUid>();
            while (query.MoveNext(out var uid, out var child))
            {
                if (child.ParentWoundable == woundable)
                    children.Add(uid);
            }

            foreach (var child in children)
                Detach(child);
        }
    }
}

namespace Content.Shared._Shitmed.Targeting
{
    /// <summary>Which body part an attack aims at.</summary>
    public enum TargetBodyPart : ushort
    {
        Head,
        Torso,
        Arms,
        Legs,
        All,
    }
}

namespace Content.Shared._Shitmed.Damage
{
    /// <summary>How damage to several parts is shared out.</summary>
    public enum SplitDamageBehavior : byte
    {
        None,
        Split,
        SplitEnsureAll,
    }
}
