// Stand-in for the base game's humanoids: Content.Shared.Humanoid.
using Content.Shared.Humanoid.Prototypes;
using Robust.Shared.Maths;
using Robust.Shared.Prototypes;

namespace Content.Shared.Humanoid
{
    [RegisterComponent]
    public sealed partial class HumanoidAppearanceComponent : Component
    {
        [DataField] public ProtoId<SpeciesPrototype> Species = "Human";
        [DataField] public Color SkinColor = Color.White;
    }
}

namespace Content.Shared.Humanoid.Prototypes
{
    [Prototype]
    public sealed partial class SpeciesPrototype : IPrototype
    {
        [IdDataField]
        public string ID { get; private set; } = default!;

        [DataField] public string Name = "";
    }
}
