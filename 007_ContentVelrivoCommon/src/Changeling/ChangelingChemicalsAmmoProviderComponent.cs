using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Common.Changeling;

/// <summary>
/// Provides application side interface to ChangelingChemicalsAmmoProviderComponent.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class ChangelingChemicalsAmmoProviderComponent : Component
{
    /// <summary>
    /// Entity projectile that will be spawned when firing
    /// </summary>
    [DataField(required: true), ViewVariables(VVAccess.ReadWrite)]
    public EntProtoId Proto;

    /// <summary>
    /// How much chemicals this projectile will consume from
    /// user when fired
    /// </summary>
    [DataField]
    public float FireCost = 7f;
}
