/*
 * Calls ProgressAll for the user when a health analyzer scan on a dead target finishes.
 */
using Content.Server.Medical;
using Content.Shared.Item;
using Content.Shared.MedicalScanner;
using Content.Shared.Mobs.Systems;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <inheritdoc/>
public sealed partial class ScanDeadConditionSystem : AchievementConditionSystem<ScanDeadCondition>
{
    [Dependency] private MobStateSystem _mobState = default!;

    public override void Initialize()
    {
        base.Initialize();
        // Running after HealthAnalyzerSystem lets this handler see the Handled flag that system
        // sets.
        SubscribeLocalEvent<ItemComponent, HealthAnalyzerDoAfterEvent>(OnScanned,
            after: [typeof(HealthAnalyzerSystem)]);
    }

    private void OnScanned(Entity<ItemComponent> ent, ref HealthAnalyzerDoAfterEvent args)
    {
        // Scans that are unhandled, cancelled or have no target give no progress.
        if (!args.Handled || args.Cancelled || args.Target is not {} target)
            return;

        if (!_mobState.IsDead(target))
            return;

        ProgressAll(args.User);
    }
}
