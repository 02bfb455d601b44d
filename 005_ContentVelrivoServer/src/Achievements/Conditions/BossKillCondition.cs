/*
 * Sets which killed entities count for a boss-kill achievement; a null whitelist or null prototype
 * list puts no limit on kills.
 */
using Content.Shared.Whitelist;
using Robust.Shared.GameObjects;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed partial class BossKillCondition : AchievementCondition
{
    [DataField]
    public EntityWhitelist? Whitelist;

    [DataField]
    public List<EntProtoId>? Prototypes;
}
