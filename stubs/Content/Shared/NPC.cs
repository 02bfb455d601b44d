// Stand-in for the base game's NPC factions: Content.Shared.NPC.Prototypes.
using Robust.Shared.Prototypes;

namespace Content.Shared.NPC.Prototypes;

[Prototype]
public sealed partial class NpcFactionPrototype : IPrototype
{
    [IdDataField]
    public string ID { get; private set; } = default!;
}
