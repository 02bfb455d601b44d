/*
 * Declares a networked component whose only data is the faction status icon prototype to show for
 * the entity.
 */
using System.Numerics;
using Content.Shared.StatusIcon;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.Utility;

namespace Content.Velrivo.Shared.Slasher.Components;

[RegisterComponent]
[NetworkedComponent]
public sealed partial class SoullessComponent : Component
{
    /// <summary>
    /// Defaults to the SoullessFaction icon; the DataField lets prototype data override it per
    /// entity.
    /// </summary>
    [DataField]
    public ProtoId<FactionIconPrototype> FactionIcon = "SoullessFaction";
}
