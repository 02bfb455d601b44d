/*
 * On every check interval, calls ProgressAll with one step for each session that has an attached
 * mob.
 */
namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class PeriodicRequirementsConditionSystem : PeriodicConditionSystem<PeriodicRequirementsCondition>
{
    protected override void Check()
    {
        foreach (var player in PlayerManager.Sessions)
        {
            if (player.AttachedEntity is not { } mob)
                continue;

            ProgressAll(mob, 1);
        }
    }
}
