/*
 * Adds one point of progress to the devil contract achievement entries when a contract-signed
 * event reaches an entity.
 */
using Content.Velrivo.Server.Achievements;
using Content.Velrivo.Server.Achievements.Conditions;
using Content.Velrivo.Shared.Devil.Contract;
using Robust.Shared.GameObjects;
using Robust.Shared.Player;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class DevilContractConditionSystem : AchievementConditionSystem<DevilContractCondition>
{
    public override void Initialize()
    {
        base.Initialize();

        // Subscribing on ActorComponent means only entities with a player attached receive this
        // progress.
        SubscribeLocalEvent<ActorComponent, DevilContractSignedEvent>(OnSigned);
    }

    private void OnSigned(Entity<ActorComponent> ent, ref DevilContractSignedEvent args)
    {
        ProgressAll(ent, 1);
    }
}
