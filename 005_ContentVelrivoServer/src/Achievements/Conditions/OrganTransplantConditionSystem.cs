/*
 * Advances all OrganTransplantCondition achievements for an ActorComponent entity that receives an
 * OrganTransplantedEvent; that entity itself is credited.
 */
using Content.Velrivo.Common.Surgery;
using Robust.Shared.GameObjects;
using Robust.Shared.Player;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class OrganTransplantConditionSystem : AchievementConditionSystem<OrganTransplantCondition>
{
    public override void Initialize()
    {
        base.Initialize();
        SubscribeLocalEvent<ActorComponent, OrganTransplantedEvent>(OnTransplanted);
    }

    private void OnTransplanted(Entity<ActorComponent> ent, ref OrganTransplantedEvent args)
    {
        ProgressAll(ent.Owner);
    }
}
