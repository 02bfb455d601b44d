/*
 * Stores a single float multiplier, default 0.5, loaded from prototype data and network-synced.
 */
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.ModSuits.Modules;

[RegisterComponent]
[NetworkedComponent]
[AutoGenerateComponentState]
public sealed partial class ModQuickCarryComponent : Component
{
    [DataField, AutoNetworkedField]
    public float Multiplier = 0.5f;
}
