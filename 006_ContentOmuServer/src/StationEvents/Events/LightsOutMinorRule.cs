/*
 * Runs the minor lights-out event, which confines smashing to one area of a random station. On
 * start it picks a random navigation beacon on that station and records every powered station
 * light as a flicker target. It marks the lights within 20 units of the beacon for smashing, then
 * announces the outage. Each active tick passes both lists to the shared base helper until the
 * helper clears the five-second deadline.
 */
using System.Numerics;
using Content.Omu.Server.StationEvents.Components;
using Content.Server.Chat.Systems;
using Content.Server.Ghost;
using Content.Server.Power.Components;
using Content.Shared.Damage;
using Content.Shared.GameTicking.Components;
using Content.Shared.Light.Components;
using Content.Shared.Pinpointer;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Maths;
using Robust.Shared.Random;
using Robust.Shared.Timing;

namespace Content.Omu.Server.StationEvents.Events;

public sealed class LightsOutMinorRule : LightsOutRule<LightsOutMinorRuleComponent>
{
    [Dependency] private readonly ChatSystem _chat = default!;
    [Dependency] private readonly DamageableSystem _damageable = default!;
    [Dependency] private readonly GhostSystem _ghost = default!;
    [Dependency] private readonly IRobustRandom _random = default!;
    [Dependency] private readonly IGameTiming _timing = default!;

    protected override void Started(EntityUid uid,
        LightsOutMinorRuleComponent component,
        GameRuleComponent gameRule,
        GameRuleStartedEvent args)
    {
        base.Started(uid, component, gameRule, args);

        component.SmashingTime = _timing.CurTime + TimeSpan.FromSeconds(5);

        if (!TryGetRandomStation(out var chosenStation))
            return;

        var possibleTargets = new List<EntityUid>();

        var beaconQuery = EntityQueryEnumerator<ConfigurableNavMapBeaconComponent>();
        while (beaconQuery.MoveNext(out var beaconUid, out _))
        {
            if (IsEntityOnStation(beaconUid, chosenStation.Value))
                possibleTargets.Add(beaconUid);
        }

        // Without a beacon there is no area to centre on, so the event stops here with empty lists
        // and no announcement; the deadline set above is then cleared by the helper once it
        // passes.
        if (possibleTargets.Count == 0)
            return;

        // This and the light positions below are parent-relative local positions, not world
        // positions.
        var rndBeaconPos = Transform(possibleTargets[_random.Next(possibleTargets.Count)]).LocalPosition;

        var lightsQuery = EntityQueryEnumerator<PoweredLightComponent>();
        while (lightsQuery.MoveNext(out var lightUid, out var light))
        {
            if (TryComp(lightUid, out ApcPowerReceiverComponent? apcReceiver) && !apcReceiver.Powered)
                continue;

            if (!IsEntityOnStation(lightUid, chosenStation.Value))
                continue;

            component.AllLights.Add(lightUid);
            var lightPos = Transform(lightUid).LocalPosition;
            // The limit is strictly under 20 units: a light at (10, 15) from a beacon at (0, 0) is
            // 18 away and gets smashed, while one at (12, 16) is exactly 20 away and only
            // flickers.
            if (Vector2.Distance(rndBeaconPos, lightPos) < 20f)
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
        LightsOutMinorRuleComponent component,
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
            component.AllLights,
            component.Targets,
            ref component.TargetIndex,
            component.Damage,
            component.DamageProbability);
    }
}
