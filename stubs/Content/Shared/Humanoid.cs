// Stand-in for the base game's humanoids: Content.Shared.Humanoid.
using Robust.Shared.Prototypes;

namespace Content.Shared.Humanoid
{
    [RegisterComponent]
    public sealed partial class HumanoidAppearanceComponent : Component;
}

namespace Content.Shared.Humanoid.Prototypes
{
    [Prototype]
    public sealed partial class SpeciesPrototype : IPrototype
    {
        [IdDataField]
        public string ID { get; private set; } = default!;
    }
}
