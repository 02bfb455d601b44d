using Content.Shared.Damage.Prototypes;
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.Localization;
using Robust.Shared.Maths;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Serialization.TypeSerializers.Implementations.Custom;

namespace Content.Omu.Server.Crewlet;

/// <summary>
/// Attached to an anomaly once crewlets have merged into it.
/// </summary>
[RegisterComponent, AutoGenerateComponentPause]
public sealed partial class CrewletMergedAnomalyComponent : Component
{
    /// <summary>
    /// Shown when the anomaly is examined.
    /// </summary>
    [DataField]
    public LocId ExamineText = "crewlet-merged-anomaly-examine";

    /// <summary>
    /// When the next crewlet is spawned. Paused time is added back when the
    /// anomaly is unpaused.
    /// </summary>
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField]
    public TimeSpan? NextSpawn;

    /// <summary>
    /// How long between crewlets spawned.
    /// </summary>
    [DataField]
    public TimeSpan SpawnInterval = TimeSpan.FromSeconds(30);

    /// <summary>
    /// How many crewlets the anomaly keeps around it.
    /// </summary>
    [DataField]
    public int SpawnCap = 6;

    /// <summary>
    /// Multiplier on the points the anomaly gives.
    /// </summary>
    [DataField]
    public float PointBonus = 1f;

    /// <summary>
    /// Colour of the aura.
    /// </summary>
    [DataField]
    public Color AuraColor = Color.FromHex("#ff1a1a");

    /// <summary>
    /// Radius of the aura.
    /// </summary>
    [DataField]
    public float AuraRadius = 3f;

    /// <summary>
    /// Intensity of the aura.
    /// </summary>
    [DataField]
    public float AuraEnergy = 6f;

    /// <summary>
    /// Mob spawned by the anomaly.
    /// </summary>
    [DataField]
    public EntProtoId MobKit = "CrewletMobKit";

    /// <summary>
    /// Resistances the spawned mob takes on.
    /// </summary>
    [DataField]
    public ProtoId<DamageModifierSetPrototype> MobProtection = "CrewletMobProtection";
}
