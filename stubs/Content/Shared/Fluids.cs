// Stand-in for the base game's puddles: Content.Shared.Fluids (a spill is a Puddle entity holding the solution).
namespace Content.Shared.Fluids.Components
{
    [RegisterComponent]
    public sealed partial class PuddleComponent : Component
    {
        [DataField]
        public string SolutionName = "puddle";
    }
}

namespace Content.Shared.Fluids
{
    using Content.Shared.Chemistry.Components;
    using Content.Shared.Chemistry.Components.SolutionManager;
    using Content.Shared.Chemistry.Reagent;
    using Content.Shared.Fluids.Components;
    using Robust.Shared.Prototypes;

    public sealed class SharedPuddleSystem : EntitySystem
    {
        [Dependency] private readonly IPrototypeManager _proto = default!;

        /// <summary>Whether everything in the solution dries up by itself.</summary>
        public bool CanFullyEvaporate(Solution solution)
            => solution.Contents.All(r => _proto.TryIndex<ReagentPrototype>(r.Reagent.Prototype, out var reagent) && reagent.Evaporates);

        /// <summary>Spills the solution in a new puddle where the entity stands.</summary>
        public bool TrySpillAt(EntityUid uid, Solution solution, out EntityUid puddleUid, bool sound = true)
        {
            puddleUid = Spawn("Puddle", Transform(uid).Coordinates);
            var puddle = EnsureComp<PuddleComponent>(puddleUid);
            EnsureComp<SolutionContainerManagerComponent>(puddleUid).Solutions[puddle.SolutionName] = solution.Clone();
            return true;
        }
    }
}
