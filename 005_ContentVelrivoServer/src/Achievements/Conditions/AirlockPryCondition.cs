using Robust.Shared.Serialization;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Pried open a door.
/// </summary>
[DataDefinition]
public sealed partial class AirlockPryCondition : AchievementCondition
{
    /// <summary>
    /// Defaults to true when the data leaves this field out.
    /// </summary>
    [DataField]
    public bool RequireUnpowered = true;
}
