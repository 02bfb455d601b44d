// Stand-in for the base game's NPC factions and active NPCs: Content.Shared.NPC.
using Robust.Shared.Prototypes;

namespace Content.Shared.NPC.Prototypes
{
    [Prototype]
    public sealed partial class NpcFactionPrototype : IPrototype
    {
        [IdDataField]
        public string ID { get; private set; } = default!;
    }
}

namespace Content.Shared.NPC
{
    /// <summary>An NPC whose plan runs.</summary>
    [RegisterComponent]
    public sealed partial class ActiveNPCComponent : Component;
}
