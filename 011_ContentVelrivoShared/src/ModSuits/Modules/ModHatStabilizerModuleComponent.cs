using Content.Shared.Whitelist;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Shared.ModSuits.Modules;

/// <summary>
/// Holds the data about the hat equipped over the MOD's helmet.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class ModHatStabilizerModuleComponent : Component
{
    /// <summary>
    /// Additional whitelist for the MOD's hat slot.
    /// </summary>
    [DataField]
    public EntityWhitelist? Whitelist;

    /// <summary>
    /// The slot that will be used to store the current hat equipped.
    /// </summary>
    [DataField]
    public string SlotId = "mod-hat";

    /// <summary>
    /// The currently equipped hat
    /// </summary>
    [ViewVariables]
    public EntityUid? Helmet = null;
}
