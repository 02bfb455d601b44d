using Content.Shared.Whitelist;
using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;
using Content.Velrivo.Shared.ModSuits.Systems;

namespace Content.Velrivo.Shared.ModSuits.Components;

/// <summary>
/// The module is a container of some function. Containers are held by the suit and can be removed if needed for a repair.
/// Some modules are essential for the suit to function (e.g. power cells) and will not be able to be removed without destroying the suit.
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState, AutoGenerateComponentPause]
[Access(typeof(ModSuitSystem))]
public sealed partial class ModModuleComponent : Component
{
    /// <summary>
    /// Only fields marked AutoNetworkedField are sent to clients; runtime changes to the others
    /// stay on the side that made them.
    /// </summary>
    [DataField, AutoNetworkedField]
    public bool Removable = true;

    /// <summary>
    /// Prototypes use the key "moduleType", so renaming this field does not change the YAML.
    /// </summary>
    [DataField("moduleType")]
    public ModModuleType Type;

    [DataField]
    public List<string> RequiredParts = [];

    [DataField]
    public EntProtoId? Action = "ActionModModule";

    [DataField, AutoNetworkedField]
    public bool Pinned = true;

    [DataField]
    public int Complexity;

    [DataField]
    public float UsePower;

    [DataField]
    public float IdlePower;

    [DataField]
    public float ActivePower;

    [DataField]
    public TimeSpan Cooldown;

    /// <summary>
    /// Paused with the entity, so the remaining cooldown does not run out while it is paused.
    /// </summary>
    [DataField, AutoNetworkedField, AutoPausedField]
    public TimeSpan NextUse;

    [DataField]
    public EntityWhitelist? Incompatible;

    [DataField]
    public ModModuleAllowFlags AllowFlags;

    [DataField, AutoNetworkedField]
    public EntityUid? ActionEntity;

    [DataField, AutoNetworkedField]
    public bool Active;

    [DataField, AutoNetworkedField]
    public EntityUid? Suit;
}
