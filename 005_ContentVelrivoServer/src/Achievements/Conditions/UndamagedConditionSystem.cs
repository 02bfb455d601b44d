/*
 * Tracks which characters stay unhurt for a whole round and credits their players at round end.
 * Characters spawned at round start go into a set, any character whose damage rises is removed,
 * and when round-end text is built every session still attached to a listed entity gets one
 * progress step on all undamaged achievements. The set is emptied on round restart, so it only
 * ever holds entities from the current round.
 */
using Content.Velrivo.Server.Achievements.Conditions;
using Content.Server.GameTicking;
using Content.Shared.Damage.Systems;
using Content.Shared.GameTicking;
using Robust.Server.Player;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Player;
using System.Collections.Generic;
using System.Linq;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Progresses <see cref="UndamagedCondition"/> achievements to everyone at round end if their character spawned in
/// without taking any damage.
/// </summary>
public sealed class UndamagedConditionSystem : AchievementConditionSystem<UndamagedCondition>
{
    [Dependency] private readonly IPlayerManager _player = default!;

    /// <summary>
    /// Entities spawned at round start that have not yet taken damage this round.
    /// </summary>
    private readonly HashSet<EntityUid> _eligible = new();

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<PlayerSpawnCompleteEvent>(OnSpawned);
        // Subscribed on ActorComponent, so damage only removes an entity while a player is
        // attached to it.
        SubscribeLocalEvent<ActorComponent, DamageChangedEvent>(OnDamageChanged);
        SubscribeLocalEvent<RoundEndTextAppendEvent>(OnRoundEnd);
        SubscribeLocalEvent<RoundRestartCleanupEvent>(OnRoundRestart);
    }

    private void OnSpawned(PlayerSpawnCompleteEvent ev)
    {
        // Late joiners never enter the set, so only round-start characters can qualify.
        if (ev.LateJoin)
            return;

        _eligible.Add(ev.Mob);
    }

    private void OnDamageChanged(Entity<ActorComponent> ent, ref DamageChangedEvent args)
    {
        // Healing or other changes that do not raise damage leave the entity eligible; once
        // removed it cannot return this round.
        if (args.DamageIncreased)
        {
            _eligible.Remove(ent);
        }
    }

    private void OnRoundEnd(RoundEndTextAppendEvent ev)
    {
        foreach (var session in _player.Sessions)
        {
            // Only the entity recorded at spawn is in the set, so a player who is detached or
            // controls a different body gets nothing.
            if (session.AttachedEntity is not { } uid)
                continue;
            if (!_eligible.Contains(uid))
                continue;

            ProgressAll(uid, 1);
        }
    }

    private void OnRoundRestart(RoundRestartCleanupEvent ev)
    {
        // Cleared so entity ids from a finished round cannot count in the next one.
        _eligible.Clear();
    }
}
