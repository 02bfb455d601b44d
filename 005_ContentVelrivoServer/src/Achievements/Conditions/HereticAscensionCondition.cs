using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Serialization.TypeSerializers.Implementations.Custom.Prototype;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Fires when a heretic ascends, optionally passing a specific path filter.
/// The condition's progress value is equal to the number of ascensions the entity performed.
/// </summary>
public sealed partial class HereticAscensionCondition : AchievementCondition
{
    /// <summary>
    /// Optional ascension path filter, stored as a plain string that this class does not validate.
    /// </summary>
    [DataField]
    public string? Path;
}
