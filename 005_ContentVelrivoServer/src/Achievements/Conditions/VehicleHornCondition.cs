using Content.Shared.Whitelist;
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager;
using Robust.Shared.Serialization.Manager.Definition;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Serialization.Markdown.Mapping;
using Robust.Shared.Serialization.Markdown.Validation;
using Robust.Shared.Serialization.Markdown.Value;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Progresses achievements when the player honks a horn on a vehicle.
/// Whitelist is optional and only applies to the vehicle, not the horn.
/// </summary>
public sealed partial class VehicleHornCondition : AchievementCondition
{
    /// <summary>
    /// Checked against the vehicle entity, not the horn; null lets every vehicle count.
    /// </summary>
    [DataField]
    public EntityWhitelist? Whitelist;
}
