/*
 * Networked component that stores one float slash bonus, settable through data definitions.
 */
using Robust.Shared.GameStates;

namespace Content.Velrivo.Shared.Slasher.Components;

[RegisterComponent, NetworkedComponent]
public sealed partial class SlasherSoulStealMacheteBonusComponent : Component
{
    [DataField]
    public float SlashBonus;
}
