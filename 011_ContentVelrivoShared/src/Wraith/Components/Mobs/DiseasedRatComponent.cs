/*
 * Networked component that stores a list of prototype IDs, loaded from data definitions and synced
 * to clients through generated component state.
 */
using Robust.Shared.Analyzers;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Wraith.Components.Mobs;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class DiseasedRatComponent : Component
{
    /// <summary>
    /// Starts empty; each entry references a DiseasedRatFormUnlockPrototype.
    /// </summary>
    [DataField, AutoNetworkedField]
    public List<ProtoId<DiseasedRatFormUnlockPrototype>> DiseasedRatForms = new();
}
