// Stand-in for the base game's bodies and wounds: Content.Shared.Body and Content.Shared._Shitmed wounds. A part names the body it belongs to.
using Content.Shared.Body.Part;

namespace Content.Shared.Body.Components
{
    [RegisterComponent]
    public sealed partial class BodyComponent : Component;
}

namespace Content.Shared.Body.Part
{
    public enum BodyPartType
    {
        Other = 0,
        Torso,
        Head,
        Arm,
        Hand,
        Leg,
        Foot,
        Tail,
    }

    public enum BodyPartSymmetry
    {
        None = 0,
        Left,
        Right,
    }

    [RegisterComponent]
    public sealed partial class BodyPartComponent : Component
    {
        public EntityUid? Body;
        [DataField] public BodyPartType PartType = BodyPartType.Other;
        [DataField] public BodyPartSymmetry Symmetry = BodyPartSymmetry.None;

        /// <summary>The species the part came from.</summary>
        [DataField] public string Species = "";
    }
}

namespace Content.Shared.Body.Systems
{
    public class SharedBodySystem : EntitySystem
    {
        /// <summary>Every part attached to the body.</summary>
        public IEnumerable<(EntityUid Id, BodyPartComponent Component)> GetBodyChildren(EntityUid? id)
        {
            if (id == null)
                yield break;
            var query = EntityQueryEnumerator<BodyPartComponent>();
            while (query.MoveNext(out var uid, out var part))
            {
                if (part.Body == id)
                    yield return (uid, part);
            }
        }
    }
}

namespace Content.Shared._Shitmed.Medical.Surgery.Wounds.Components
{
    [RegisterComponent]
    public sealed partial class WoundableComponent : Component
    {
        [DataField] public bool CanRemove = true;
        public EntityUid? ParentWoundable;
    }
}

namespace Content.Shared._Shitmed.Medical.Surgery.Wounds.Systems
{
    using Content.Shared._Shitmed.Medical.Surgery.Wounds.Components;

    public class WoundSystem : EntitySystem
    {
        [Dependency] private readonly SharedTransformSystem _xform = default!;

        /// <summary>Cuts the part off its parent; it drops where the body stands.</summary>
        public void AmputateWoundableSafely(EntityUid parent, EntityUid part, WoundableComponent? woundable = null)
        {
            if (!Resolve(part, ref woundable) || woundable.ParentWoundable != parent || !woundable.CanRemove)
                return;
            woundable.ParentWoundable = null;
            if (TryComp(part, out BodyPartComponent? bodyPart) && bodyPart.Body is { } body)
            {
                bodyPart.Body = null;
                _xform.SetCoordinates(part, _xform.GetMoverCoordinates(body));
            }
        }
    }
}
