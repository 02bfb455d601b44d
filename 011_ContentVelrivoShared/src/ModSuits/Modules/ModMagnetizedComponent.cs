using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.ModSuits.Modules;

/// <summary>
/// Handles both the mod suit magnetizing ability and status.
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class ModMagnetizedComponent : Component
{
    /// <summary>
    /// Entity being pulled by the suit.
    /// </summary>
    [DataField, AutoNetworkedField]
    public EntityUid? Puller;
}
