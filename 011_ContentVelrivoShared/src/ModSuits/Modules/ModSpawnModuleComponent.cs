/*
 * Holds spawn settings read from prototype data: an optional entity prototype, a hand flag and
 * random candidates.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent]
[NetworkedComponent]
public sealed partial class ModSpawnModuleComponent : Component
{
    [DataField]
    public EntProtoId? Prototype;

    [DataField]
    public bool ToHand;

    /// <summary>
    /// Initialized to an empty list, so unconfigured entries enumerate nothing.
    /// </summary>
    [DataField]
    public List<EntProtoId> RandomPrototypes = new();
}
