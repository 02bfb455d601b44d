/*
 * Networked component holding a single float modifier whose state is generated and synced
 * automatically.
 */
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.MartialArts.Components;

[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class StaminaResistanceModifierStatusEffectComponent : Component
{
    /// <summary>
    /// Settable from data definitions and replicated in component state; defaults to 1.
    /// </summary>
    [DataField, AutoNetworkedField]
    public float Modifier = 1f;
}
