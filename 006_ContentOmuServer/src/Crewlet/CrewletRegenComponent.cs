using Content.Shared.Damage;
using Content.Shared.Mobs;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization.TypeSerializers.Implementations.Custom;

namespace Content.Omu.Server.Crewlet;

/// <summary>
/// Heals damage over time for crewlets in the allowed mob states.
/// </summary>
[RegisterComponent, AutoGenerateComponentPause]
public sealed partial class CrewletRegenComponent : Component
{
    /// <summary>
    /// Damage to heal.
    /// </summary>
    [DataField(required: true)]
    public DamageSpecifier Damage;

    /// <summary>
    /// The next time regen will happen.
    /// </summary>
    [DataField(customTypeSerializer: typeof(TimeOffsetSerializer)), AutoPausedField]
    public TimeSpan NextRegen;

    /// <summary>
    /// What states regen should run for.
    /// </summary>
    [DataField]
    public List<MobState> AllowedStates = new()
    {
        MobState.Alive,
        MobState.Critical,
    };

    /// <summary>
    /// Time between regens (aka when NextRegen is set to).
    /// </summary>
    [DataField]
    public TimeSpan Interval = TimeSpan.FromSeconds(1);
}
