/*
 * Listens for ShuttleCrushedEvent on entities with a body and passes each such entity to
 * ProgressAll with an amount of one for this condition type.
 */
using Content.Velrivo.Common.Shuttles;
using Content.Shared.Body.Components;
using Robust.Shared.GameObjects;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class ShuttleCrushedConditionSystem : AchievementConditionSystem<ShuttleCrushedCondition>
{
    public override void Initialize()
    {
        base.Initialize();

        // Only entities with a BodyComponent receive this handler, so other crushed entities add
        // no progress.
        SubscribeLocalEvent<BodyComponent, ShuttleCrushedEvent>(OnCrushed);
    }

    private void OnCrushed(Entity<BodyComponent> ent, ref ShuttleCrushedEvent args)
    {
        ProgressAll(ent, 1);
    }
}
