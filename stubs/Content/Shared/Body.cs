// Stand-in for the base game's bodies: Content.Shared.Body. A body spawns the parts and organs of its prototype's slots at map init.
using Content.Shared.Body.Components;
using Content.Shared.Body.Organ;
using Content.Shared.Body.Part;
using Content.Shared.Body.Prototypes;
using Content.Shared._Shitmed.Medical.Surgery.Wounds.Components;
using Robust.Shared.Prototypes;

namespace Content.Shared.Body.Prototypes
{
    /// <summary>A group reagents metabolise in, such as Medicine or Poison.</summary>
    [Prototype("metabolismGroup")]
    public sealed partial class MetabolismGroupPrototype : IPrototype
    {
        [IdDataField]
        public string ID { get; private set; } = default!;
    }

    [Prototype("body")]
    public sealed partial class BodyPrototype : IPrototype
    {
        [IdDataField]
        public string ID { get; private set; } = default!;

        /// <summary>The slot the others connect out from.</summary>
        [DataField(required: true)]
        public string Root = string.Empty;

        [DataField]
        public Dictionary<string, BodyPrototypeSlot> Slots = new();
    }

    [DataDefinition]
    public sealed partial class BodyPrototypeSlot
    {
        [DataField]
        public EntProtoId? Part;

        [DataField]
        public HashSet<string> Connections = new();

        /// <summary>Organ prototypes by organ key, such as "heart".</summary>
        [DataField]
        public Dictionary<string, string> Organs = new();
    }
}

namespace Content.Shared.Body.Components
{
    /// <summary>The blood: a solution of the body's solution container, and what fresh blood is made of.</summary>
    [RegisterComponent]
    public sealed partial class BloodstreamComponent : Component
    {
        [DataField]
        public string BloodSolutionName = "bloodstream";

        public Entity<Content.Shared.Chemistry.Components.SolutionComponent>? BloodSolution;

        [DataField]
        public Content.Shared.Chemistry.Components.Solution BloodReferenceSolution = new();
    }

    [RegisterComponent]
    public sealed partial class BodyComponent : Component
    {
        [DataField]
        public ProtoId<BodyPrototype>? Prototype;
    }

    [RegisterComponent]
    public sealed partial class BrainComponent : Component;
}

namespace Content.Shared.Body.Part
{
    public enum BodyPartType
    {
        Other,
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
        [DataField]
        public BodyPartType PartType;

        [DataField]
        public BodyPartSymmetry Symmetry = BodyPartSymmetry.None;

        /// <summary>The species the part came from.</summary>
        [DataField]
        public string Species = "";

        /// <summary>The body the part is attached to, if any.</summary>
        [ViewVariables]
        public EntityUid? Body;
    }
}

namespace Content.Shared.Body.Organ
{
    [RegisterComponent]
    public sealed partial class OrganComponent : Component
    {
        [ViewVariables]
        public EntityUid? Body;
    }
}

namespace Content.Shared.Body.Systems
{
    public class SharedBodySystem : EntitySystem
    {
        [Dependency] private readonly IPrototypeManager _proto = default!;

        public override void Initialize()
        {
            base.Initialize();
            SubscribeLocalEvent<BodyComponent, MapInitEvent>(OnMapInit);
        }

        private void OnMapInit(Entity<BodyComponent> ent, ref MapInitEvent args)
        {
            if (ent.Comp.Prototype is not { } protoId)
                return;
            var proto = _proto.Index(protoId);
            SpawnSlot(ent, proto, proto.Root, null, new HashSet<string>());
        }

        private void SpawnSlot(EntityUid body, BodyPrototype proto, string slotId, EntityUid? parentPart, HashSet<string> done)
        {
            if (!done.Add(slotId) || !proto.Slots.TryGetValue(slotId, out var slot))
                return;
            var coords = Transform(body).Coordinates;
            EntityUid? part = null;
            if (slot.Part is { } partProto)
            {
                // Parts and organs are spawned loose at the body's coordinates and only linked
                // through their Body fields, unlike the game, which inserts each part and organ
                // into a slot container on its parent.
                part = Spawn(partProto, coords);
                EnsureComp<BodyPartComponent>(part.Value).Body = body;
                if (TryComp<WoundableComponent>(part, out var woundable))
                    woundable.ParentWoundable = parentPart;
            }

            foreach (var organProto in slot.Organs.Values)
                EnsureComp<OrganComponent>(Spawn(organProto, coords)).Body = body;
            foreach (var next in slot.Connections)
                SpawnSlot(body, proto, next, part ?? parentPart, done);
        }

        /// <summary>Every part attached to the body.</summary>
        public IEnumerable<(EntityUid Id, BodyPartComponent Component)> GetBodyChildren(EntityUid? id)
        {
            if (id == null)
                yield break;
            // This scans every BodyPartComponent for a matching Body instead of walking the part
            // tree down from the root part, so parts come in query order.
            var query = EntityQueryEnumerator<BodyPartComponent>();
            while (query.MoveNext(out var uid, out var part))
            {
                if (part.Body == id)
                    yield return (uid, part);
            }
        }

        public IEnumerable<(EntityUid Id, BodyPartComponent Component)> GetBodyChildrenOfType(EntityUid bodyId, BodyPartType type, BodyComponent? body = null)
        {
            // The body argument is ignored in this stub.
            var query = EntityQueryEnumerator<BodyPartComponent>();
            while (query.MoveNext(out var uid, out var part))
            {
                if (part.Body == bodyId && part.PartType == type)
                    yield return (uid, part);
            }
        }

        public List<Entity<T, OrganComponent>> GetBodyOrganEntityComps<T>(Entity<BodyComponent?> entity) where T : IComponent
        {
            var list = new List<Entity<T, OrganComponent>>();
            var query = EntityQueryEnumerator<OrganComponent>();
            while (query.MoveNext(out var uid, out var organ))
            {
                if (organ.Body == entity.Owner && TryComp<T>(uid, out var comp))
                    list.Add((uid, comp, organ));
            }

            return list;
        }

        /// <summary>Takes the organ out of its body.</summary>
        public bool RemoveOrgan(EntityUid organId, OrganComponent? organ = null)
        {
            if (!Resolve(organId, ref organ) || organ.Body == null)
                return false;
            // Removal only clears the organ's Body link; unlike the game, the organ is not taken
            // out of any container or moved.
            organ.Body = null;
            Dirty(organId, organ);
            return true;
        }
    }
}

namespace Content.Shared.Body.Events
{
    /// <summary>Raised on a body as it is gibbed.</summary>
    [ByRefEvent]
    public record struct BeingGibbedEvent;
}
