/*
 * Runs the major lights-out station event. On start it collects every powered light on a random
 * station, announces the outage, and sets a deadline five seconds ahead. Each active tick hands
 * the shared base helper the same target list for both flickering and smashing. All collected
 * lights flicker until the deadline and are then smashed one per tick. Once the helper clears the
 * deadline, later ticks return early.
 */
using Content.Omu.Server.StationEvents.Components;
using Content.Server.Chat.Systems;
using Content.Server.Ghost;
using Content.Server.Power.Components;
using Content.Server.Station.Components;
using Content.Shared.Damage;
using Content.Shared.GameTicking.Components;
using Content.Shared.Light.Components;
using Content.Shared.Station.Components;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Maths;
using Robust.Shared.Random;
using Robust.Shared.Timing;

namespace Content.Omu.Server.StationEvents.Events;

public sealed class LightsOutMajorRule : LightsOutRule<LightsOutMajorRuleComponent>
{
    [Dependency] private readonly ChatSystem _chat = default!;
    [Dependency] private readonly DamageableSystem _damageable = default!;
    [Dependency] private readonly GhostSystem _ghost = default!;
    [Dependency] private readonly IRobustRandom _random = default!;
    [Dependency] private readonly IGameTiming _timing = default!;

    protected override void Started(EntityUid uid,
        LightsOutMajorRuleComponent component,
        GameRuleComponent gameRule,
        GameRuleStartedEvent args)
    {
        base.Started(uid, component, gameRule, args);

        // This is set before the station lookup, so if no station is found the deadline still
        // exists with an empty target list, and the helper clears it on the first tick past the
        // deadline.
        component.SmashingTime = _timing.CurTime + TimeSpan.FromSeconds(5);

        if (!TryGetRandomStation(out var chosenStation))
            return;

        var lightsQuery = EntityQueryEnumerator<PoweredLightComponent>();
        while (lightsQuery.MoveNext(out var lightUid, out var light))
        {
            // Lights without a power receiver are kept; only those whose receiver reports
            // unpowered are skipped.
            if (TryComp(lightUid, out ApcPowerReceiverComponent? apcReceiver) && !apcReceiver.Powered)
                continue;

            if (!IsEntityOnStation(lightUid, chosenStation.Value))
                continue;

            component.Targets.Add(lightUid);
        }

        _chat.DispatchStationAnnouncement(
            chosenStation.Value,
            Loc.GetString("lights-out-announcement"),
            Loc.GetString("lights-out-sender"),
            true,
            colorOverride: Color.FromHex("#f9a524")
        );
    }

    protected override void ActiveTick(EntityUid uid,
        LightsOutMajorRuleComponent component,
        GameRuleComponent gameRule,
        float frameTime)
    {
        base.ActiveTick(uid, component, gameRule, frameTime);

        if (component.SmashingTime == null)
            return;

        InteriorActiveTick(_timing,
            _random,
            _ghost,
            _damageable,
            ref component.SmashingTime,
            component.Targets,
            component.Targets,
            ref component.TargetIndex,
            component.Damage,
            component.DamageProbability);
    }
}
