using Content.Velrivo.Shared.Achievements;
using Content.Velrivo.Server.Achievements;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// A base class for achievement condition systems with an optional filter by a entity prototype ID "whitelist".
/// </summary>
public abstract class PrototypeFilteredConditionSystem<T> : AchievementConditionSystem<T> where T : PrototypeFilteredCondition
{
    /// <summary>
    /// Increments all achievements with a matching prototype/no filter.
    /// </summary>
    protected void ProgressMatching(EntityUid player, EntProtoId? target)
    {
        foreach (var (prototype, condition) in Entries)
        {
            var prototypes = condition.Prototypes;
            // A null filter matches every target, even one with no prototype. A set filter skips
            // targets whose prototype is unknown or not listed.
            if (prototypes != null && (target == null || !prototypes.Contains(target.Value)))
                continue;

            Achievements.AddProgress(player, prototype);
        }
    }

    /// <summary>
    /// Gets the prototype id of the target.
    /// </summary>
    protected EntProtoId? GetProto(EntityUid uid)
    {
        // Entities with no prototype give null, which only matches unfiltered conditions.
        var proto = Prototype(uid);
        return proto == null ? null : new EntProtoId(proto.ID);
    }
}
