/*
 * Picks one living, non-antagonist humanoid player on a randomly chosen station and seeds crewlet
 * gestation in them when the event rule starts. The station is chosen first. Each player entity
 * with an actor, humanoid appearance, mob state and transform then goes through a chain of checks,
 * and those that pass go into a reusable candidate list from which one is picked at random. If no
 * station is found or no player qualifies, the rule starts with no effect.
 */
using Content.Omu.Server.Crewlet;
using Content.Omu.Server.StationEvents.Components;
using Content.Server.Mind;
using Content.Server.Roles;
using Content.Server.StationEvents.Events;
using Content.Shared.GameTicking.Components;
using Content.Shared.Humanoid;
using Content.Shared.Mind.Components;
using Content.Shared.Mobs.Components;
using Content.Shared.Station;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Player;
using Robust.Shared.Random;

namespace Content.Omu.Server.StationEvents.Events;

public sealed class CrewletOmenRule : StationEventSystem<CrewletOmenRuleComponent>
{
    [Dependency] private readonly IRobustRandom _random = default!;
    [Dependency] private readonly CrewletGestationSystem _gestation = default!;
    [Dependency] private readonly CrewletSystem _crewlet = default!;
    [Dependency] private readonly MindSystem _mind = default!;
    [Dependency] private readonly RoleSystem _role = default!;

    /// <summary>
    /// Scratch list reused across starts, cleared before and after each one so entries never carry
    /// over between events.
    /// </summary>
    private readonly List<EntityUid> _candidates = new();

    protected override void Started(EntityUid uid,
        CrewletOmenRuleComponent component,
        GameRuleComponent gameRule,
        GameRuleStartedEvent args)
    {
        base.Started(uid, component, gameRule, args);

        if (!TryGetRandomStation(out var station))
            return;

        _candidates.Clear();

        var query = EntityQueryEnumerator<ActorComponent, HumanoidAppearanceComponent, MobStateComponent, TransformComponent>();
        while (query.MoveNext(out var player, out _, out _, out var mobState, out var xform))
        {
            if (mobState.CurrentState != Content.Shared.Mobs.MobState.Alive)
                continue;

            if (!_crewlet.CanCreate(player))
                continue;

            // The owning station is found from the player's own transform, so players on other
            // stations, or on no station, are skipped.
            if (StationSystem.GetOwningStation(player, xform) != station)
                continue;

            if (!_mind.TryGetMind(player, out var mindId, out _))
                continue;

            if (_role.MindIsAntagonist(mindId))
                continue;

            _candidates.Add(player);
        }

        if (_candidates.Count > 0)
        {
            var victim = _random.Pick(_candidates);
            _gestation.Seed(victim, victim);
        }

        _candidates.Clear();
    }
}
