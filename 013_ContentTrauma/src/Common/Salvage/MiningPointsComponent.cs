using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Analyzers;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Trauma.Common.Salvage;

/// <summary>
/// Added to mobs or machines to accept and process mining points.
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState,
Access(typeof(CommonMiningPointsSystem))]
public sealed partial class MiningPointsComponent : Component
{
    /// <summary>
    /// Unsigned, so the balance is never negative; writes are limited to CommonMiningPointsSystem,
    /// and changes are sent to clients.
    /// </summary>
    [AutoNetworkedField, DataField]
    public uint Points = 0;
}
