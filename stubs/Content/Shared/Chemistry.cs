// Stand-in for the base game's solutions: Content.Shared.Chemistry. A solution is reagent quantities; its colour is their mix; reagents metabolise in groups of effects.
using System.Diagnostics.CodeAnalysis;
using Content.Shared.Chemistry.Components;
using Content.Shared.Chemistry.Reagent;
using Content.Velrivo.Maths.FixedPoint;
using Robust.Shared.Maths;
using Robust.Shared.Prototypes;

namespace Content.Shared.Chemistry.Components
{
    [DataDefinition]
    public sealed partial class Solution
    {
        [DataField] public Dictionary<string, FixedPoint2> Reagents = new();

        /// <summary>
        /// Summed on every read. The real Solution keeps its volume as a stored value next to a
        /// maximum volume, which this stub does not have.
        /// </summary>
        public FixedPoint2 Volume => Reagents.Values.Aggregate(FixedPoint2.Zero, (a, b) => a + b);

        public IEnumerable<ReagentQuantity> Contents => Reagents.Select(r => new ReagentQuantity(new ReagentId(r.Key), r.Value));

        public FixedPoint2 GetTotalPrototypeQuantity(string prototype) => Reagents.GetValueOrDefault(prototype);

        /// <summary>Every quantity times the scale.</summary>
        public void ScaleSolution(float scale)
        {
            foreach (var id in Reagents.Keys.ToList())
                Reagents[id] *= scale;
        }

        public Solution Clone() => new() { Reagents = new(Reagents) };

        public Solution() { }

        public Solution(Solution solution) => Reagents = new(solution.Reagents);

        public Solution(string prototype, FixedPoint2 quantity) => Reagents[prototype] = quantity;

        /// <summary>The reagents' colours mixed by quantity.</summary>
        public Color GetColor(IPrototypeManager prototypes)
        {
            float r = 0, g = 0, b = 0, total = 0;
            foreach (var (id, quantity) in Reagents)
            {
                var color = prototypes.Index<ReagentPrototype>(id).SubstanceColor;
                var q = quantity.Float();
                (r, g, b, total) = (r + color.R * q, g + color.G * q, b + color.B * q, total + q);
            }

            return total > 0 ? new Color(r / total, g / total, b / total) : Color.Transparent;
        }
    }

    [RegisterComponent]
    public sealed partial class SolutionComponent : Component
    {
        public Solution Solution = new();
    }

    /// <summary>On a solution's entity: the container and the name it has there.</summary>
    [RegisterComponent]
    public sealed partial class ContainedSolutionComponent : Component
    {
        public EntityUid Container;
        public string Name = "";
    }
}

namespace Content.Shared.Chemistry.Reagent
{
    using Content.Shared.EntityEffects;
    using Content.Shared.Body.Prototypes;

    [Prototype("reagent")]
    public sealed class ReagentPrototype : IPrototype
    {
        [IdDataField] public string ID { get; private set; } = default!;
        [DataField] public Color SubstanceColor = Color.White;

        /// <summary>Whether a puddle of it dries up by itself.</summary>
        [DataField] public bool Evaporates;

        /// <summary>What the reagent does in a body, by metabolism group.</summary>
        [DataField]
        public Dictionary<ProtoId<MetabolismGroupPrototype>, ReagentEffectsEntry>? Metabolisms;
    }

    [DataDefinition]
    public sealed partial class ReagentEffectsEntry
    {
        [DataField]
        public EntityEffect[] Effects = [];
    }

    public readonly record struct ReagentId(string Prototype);

    public readonly record struct ReagentQuantity(ReagentId Reagent, FixedPoint2 Quantity)
    {
        public void Deconstruct(out ReagentId id, out FixedPoint2 quantity) => (id, quantity) = (Reagent, Quantity);
    }
}

namespace Content.Shared.Chemistry
{
    using Content.Shared.Chemistry.Components;

    public enum ReactionMethod : byte
    {
        Touch,
        Injection,
        Ingestion,
    }

    /// <summary>Raised on an entity that reagents reach by the method.</summary>
    public sealed class ReactionEntityEvent(ReactionMethod method, Solution source) : EntityEventArgs
    {
        public readonly ReactionMethod Method = method;
        public readonly Solution Source = source;

        /// <summary>The reagent that reacts; one event for each reagent of the source.</summary>
        public Content.Shared.Chemistry.Reagent.ReagentPrototype Reagent { get; init; } = default!;
    }
}

namespace Content.Shared.Chemistry.Events
{
    using Content.Shared.Chemistry.Components;

    /// <summary>Raised on an injection's target before the injector puts anything in; cancel to refuse it.</summary>
    public sealed class TargetBeforeInjectEvent(EntityUid user, EntityUid usedInjector, EntityUid target) : CancellableEntityEventArgs
    {
        public readonly EntityUid EntityUsingInjector = user;
        public readonly EntityUid UsedInjector = usedInjector;
        public readonly EntityUid TargetGettingInjected = target;
    }

    /// <summary>Raised on the owner after one of its solutions changed.</summary>
    [ByRefEvent]
    public readonly record struct SolutionContainerChangedEvent(Solution Solution, string SolutionId);
}

namespace Content.Shared.Chemistry.Components.SolutionManager
{
    [RegisterComponent]
    public sealed partial class SolutionContainerManagerComponent : Component
    {
        [DataField] public Dictionary<string, Solution> Solutions = new();
    }
}

namespace Content.Shared.Chemistry.EntitySystems
{
    using Content.Shared.Chemistry.Components.SolutionManager;

    public class SharedSolutionContainerSystem : EntitySystem
    {
        public IEnumerable<(string Name, Entity<SolutionComponent> Solution)> EnumerateSolutions(Entity<SolutionContainerManagerComponent?> container)
        {
            if (!Resolve(container, ref container.Comp, false))
                yield break;
            foreach (var (name, solution) in container.Comp.Solutions)
                yield return (name, EnsureSolutionEntity(container, name, solution));
        }

        public bool TryGetSolution(EntityUid uid, string? name, [NotNullWhen(true)] out Entity<SolutionComponent>? entity)
            => TryGetSolution(uid, name, out entity, out _);

        public bool ResolveSolution(EntityUid uid, string name, ref Entity<SolutionComponent>? entity, [NotNullWhen(true)] out Solution? solution)
        {
            solution = null;
            if (!TryGetSolution(uid, name, out var found, out solution))
                return false;
            entity = found;
            return true;
        }

        /// <summary>
        /// Always adds the whole quantity and returns true, because this stub's solutions have no
        /// maximum volume. The real system trims the addition to the space left and can refuse it.
        /// </summary>
        public bool TryAddReagent(Entity<SolutionComponent> solution, string reagent, FixedPoint2 quantity)
        {
            var contents = solution.Comp.Solution;
            contents.Reagents[reagent] = contents.Reagents.GetValueOrDefault(reagent) + quantity;
            RaiseSolutionChanged(solution);
            return true;
        }

        public FixedPoint2 RemoveReagent(Entity<SolutionComponent> solution, string reagent, FixedPoint2 quantity)
        {
            var contents = solution.Comp.Solution;
            var present = contents.Reagents.GetValueOrDefault(reagent);
            var removed = FixedPoint2.Min(present, quantity);
            if (present - removed <= FixedPoint2.Zero)
                contents.Reagents.Remove(reagent);
            else
                contents.Reagents[reagent] = present - removed;
            RaiseSolutionChanged(solution);
            return removed;
        }

        /// <summary>Each solution is held by an entity of its own, parented to the container, that wraps the container's solution.</summary>
        private Entity<SolutionComponent> EnsureSolutionEntity(EntityUid owner, string name, Solution solution)
        {
            var key = (owner, name);
            if (!_handles.TryGetValue(key, out var handle) || !Exists(handle))
            {
                handle = Spawn(null, new Robust.Shared.Map.EntityCoordinates(owner, default));
                AddComp<ContainedSolutionComponent>(handle).Container = owner;
                Comp<ContainedSolutionComponent>(handle).Name = name;
                _handles[key] = handle;
            }

            var comp = EnsureComp<SolutionComponent>(handle);
            comp.Solution = solution;
            return (handle, comp);
        }

        private readonly Dictionary<(EntityUid, string), EntityUid> _handles = new();

        private void RaiseSolutionChanged(Entity<SolutionComponent> solution)
        {
            if (!TryComp<ContainedSolutionComponent>(solution, out var contained))
                return;
            var ev = new Content.Shared.Chemistry.Events.SolutionContainerChangedEvent(solution.Comp.Solution, contained.Name);
            RaiseLocalEvent(contained.Container, ref ev);
        }

        public bool TryGetSolution(EntityUid uid, string? name, out Entity<SolutionComponent>? entity, [NotNullWhen(true)] out Solution? solution)
        {
            entity = null;
            solution = null;
            if (name == null || !TryComp(uid, out SolutionContainerManagerComponent? manager) || !manager.Solutions.TryGetValue(name, out solution))
                return false;
            entity = EnsureSolutionEntity(uid, name, solution);
            return true;
        }
    }
}
