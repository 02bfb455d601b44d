/*
 * Adds achievement progress to a mind's current body when a heretic ascension event reaches that
 * mind and its heretic component is marked ascended; handling runs after HereticSystem's own
 * handler.
 */
using Content.Server.Heretic.EntitySystems;
using Content.Shared.Heretic;
using Content.Shared.Heretic.Prototypes;
using Content.Shared.Mind;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class HereticAscensionConditionSystem : AchievementConditionSystem<HereticAscensionCondition>
{
    public override void Initialize()
    {
        base.Initialize();
        SubscribeLocalEvent<MindComponent, EventHereticAscension>(OnAscension, after: [ typeof(HereticSystem) ]);
    }

    private void OnAscension(Entity<MindComponent> ent, ref EventHereticAscension args)
    {
        if (ent.Comp.CurrentEntity is not {} owner || !TryComp(ent, out HereticComponent? heretic) || !heretic.Ascended)
            return;

        foreach (var (proto, condition) in Entries)
        {
            // A null Path matches every heretic path; otherwise only conditions naming the
            // heretic's current path gain progress.
            if (condition.Path == null || condition.Path == heretic.CurrentPath)
                Achievements.AddProgress(owner, proto);
        }
    }
}
