using Content.Velrivo.Common.Botany;
using Robust.Shared.Player;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Serialization.TypeSerializers.Implementations.Custom.Prototype;
using Robust.Shared.Timing;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Fires when an entitiy harvests a plant with their actor component.
/// The condition's progress value is equal to the number of plants harvested by that entity.
/// </summary>
public sealed partial class HarvestCondition : AchievementCondition;

/// <summary>
/// Standard <see cref="AchievementConditionSystem{T}"/> implementation that listens to
/// PlantHarvestedEvent and progresses <see cref="HarvestCondition"/> achievements by one.
/// </summary>
public sealed partial class HarvestConditionSystem : AchievementConditionSystem<HarvestCondition>
{
    public override void Initialize()
    {
        base.Initialize();
        // Bound to ActorComponent, so harvest events on entities without an actor are ignored.
        SubscribeLocalEvent<ActorComponent, PlantHarvestedEvent>(OnHarvested);
    }

    private void OnHarvested(Entity<ActorComponent> ent, ref PlantHarvestedEvent args)
    {
        // Adds one per harvest event, whatever the harvest yielded.
        ProgressAll(ent.Owner, 1);
    }
}
