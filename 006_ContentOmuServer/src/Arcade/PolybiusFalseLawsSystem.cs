/*
 * Sends false law or mood change notices to entities with PolybiusFalseLawsComponent at random
 * intervals. Each tick, an entity whose alert time has passed is rescheduled first. The notice is
 * then skipped if attack lines are still queued, and it is not counted if the entity has neither
 * Thaven moods nor silicon laws. Each notice that is sent increments Alerts and dirties the
 * component.
 */
using Content.Omu.Shared.Arcade;
using Content.Server._Impstation.Thaven;
using Content.Server.Silicons.Laws;
using Content.Shared._Impstation.Thaven.Components;
using Content.Shared.Silicons.Laws;
using Content.Shared.Silicons.Laws.Components;
using Robust.Shared.Random;
using Robust.Shared.Timing;

namespace Content.Omu.Server.Arcade;

public sealed class PolybiusFalseLawsSystem : EntitySystem
{
    [Dependency] private readonly PolybiusAttackEffectsSystem _attackEffects = default!;
    [Dependency] private readonly IRobustRandom _random = default!;
    [Dependency] private readonly SiliconLawSystem _siliconLaw = default!;
    [Dependency] private readonly ThavenMoodsSystem _thavenMoods = default!;
    [Dependency] private readonly IGameTiming _timing = default!;

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<PolybiusFalseLawsComponent, MapInitEvent>(OnMapInit);
    }

    /// <summary>
    /// The first alert falls at a random point within the min–max window after map init.
    /// </summary>
    private void OnMapInit(Entity<PolybiusFalseLawsComponent> ent, ref MapInitEvent args)
    {
        ent.Comp.NextAlertTime =
            _timing.CurTime + _random.Next(ent.Comp.MinTimeBetweenAlerts, ent.Comp.MaxTimeBetweenAlerts);
    }

    public override void Update(float frameTime)
    {
        base.Update(frameTime);

        var query = EntityQueryEnumerator<PolybiusFalseLawsComponent>();
        while (query.MoveNext(out var uid, out var component))
        {
            if (component.NextAlertTime > _timing.CurTime)
                continue;

            // Rescheduling comes before the skip checks, so a suppressed alert waits for a fresh
            // interval instead of retrying on the next tick.
            component.NextAlertTime =
                _timing.CurTime + _random.Next(component.MinTimeBetweenAlerts, component.MaxTimeBetweenAlerts);
            if (_attackEffects.IsShowingAttackLines(uid))
                continue;
            if (!TryAnnounceChange(uid))
                continue;

            component.Alerts++;
            Dirty(uid, component);
        }
    }

    /// <summary>
    /// Thaven moods take priority over silicon laws. A law-bound entity is notified with its law
    /// provider's upload sound, which is null without a provider. Returns false when neither
    /// applies, so no alert is counted.
    /// </summary>
    private bool TryAnnounceChange(EntityUid uid)
    {
        if (TryComp(uid, out ThavenMoodsComponent? mood))
        {
            _thavenMoods.NotifyMoodChange((uid, mood));
            return true;
        }

        if (!HasComp<SiliconLawBoundComponent>(uid))
            return false;

        _siliconLaw.NotifyLawsChanged(uid, CompOrNull<SiliconLawProviderComponent>(uid)?.LawUploadSound);
        return true;
    }
}
