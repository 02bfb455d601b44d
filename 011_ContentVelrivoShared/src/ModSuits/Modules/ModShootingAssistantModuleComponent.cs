using Robust.Shared.GameStates;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.ModSuits.Modules;

/// <summary>
/// Module that changes how the wearer's guns shoot, in the mode picked with its cycle action.
/// </summary>
[RegisterComponent, NetworkedComponent, AutoGenerateComponentState]
public sealed partial class ModShootingAssistantModuleComponent : Component
{
    [DataField]
    public EntProtoId CycleAction = "ActionModShootingMode";

    [DataField, AutoNetworkedField]
    public EntityUid? CycleActionEntity;

    [DataField, AutoNetworkedField]
    public ModShootingMode Mode = ModShootingMode.Off;

    /// <summary>
    /// Fire rate multiplier in stormtrooper mode.
    /// </summary>
    [DataField]
    public float StormtrooperFireRate = 2f;

    /// <summary>
    /// Degrees added to the minimum and maximum spread in stormtrooper mode.
    /// </summary>
    [DataField]
    public float StormtrooperMinSpread = 5f;

    [DataField]
    public float StormtrooperMaxSpread = 10f;

    /// <summary>
    /// Spread multiplier in sharpshooter mode.
    /// </summary>
    [DataField]
    public float SharpshooterSpreadMultiplier = 0.25f;

    [DataField]
    public float SharpshooterProjectileSpeed = 1.5f;

    [DataField]
    public float SharpshooterMoveSpeed = 0.75f;

    /// <summary>
    /// Damage multiplier of projectiles fired in sharpshooter mode.
    /// </summary>
    [DataField]
    public float SharpshooterDamage = 1.25f;
}
