// Stand-in for the base game's solutions: Content.Shared.Chemistry. A solution is reagent quantities; its colour is their mix.
using System.Diagnostics.CodeAnalysis;
using Content.Shared.Chemistry.Components;
using Content.Velrivo.Maths.FixedPoint;
using Robust.Shared.Maths;
using Robust.Shared.Prototypes;

namespace Content.Shared.Chemistry.Components
{
    [DataDefinition]
    public sealed partial class Solution
    {
        [DataField] public Dictionary<string, FixedPoint2> Reagents = new();

        public FixedPoint2 Volume => Reagents.Values.Aggregate(FixedPoint2.Zero, (a, b) => a + b);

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

    [Prototype("reagent")]
    public sealed class ReagentPrototype : IPrototype
    {
        [IdDataField] public string ID { get; private set; } = default!;
        [DataField] public Color SubstanceColor = Color.White;
    }

    [RegisterComponent]
    public sealed partial class SolutionComponent : Component
    {
        public Solution Solution = new();
    }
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
        public bool TryGetSolution(EntityUid uid, string? name, out Entity<SolutionComponent>? entity, [NotNullWhen(true)] out Solution? solution)
        {
            entity = null;
            solution = null;
            return name != null && TryComp(uid, out SolutionContainerManagerComponent? manager) && manager.Solutions.TryGetValue(name, out solution);
        }
    }
}
