/*
 * Gives achievement progress to whoever last damaged an entity with a LimitedItemGiverComponent
 * once it is destroyed. Damage with an origin records the resolved attacker per entity.
 * Destruction takes that entry out and adds one progress for each condition listing the entity's
 * prototype ID. Round restart clears the map.
 */
using System.Collections.Generic;
using System.Linq;
using Content.Server.Holiday.Christmas;
using Content.Shared.Damage.Systems;
using Content.Shared.Destructible;
using Content.Shared.GameTicking;
using Robust.Shared.GameObjects;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class DestroyConditionSystem : AchievementConditionSystem<DestroyCondition>
{
    // Last resolved attacker per damaged entity.
    private readonly Dictionary<EntityUid, EntityUid> _lastAttacker = new();

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<LimitedItemGiverComponent, DamageChangedEvent>(OnDamaged);
        SubscribeLocalEvent<LimitedItemGiverComponent, DestructionEventArgs>(OnDestroyed);
        SubscribeLocalEvent<RoundRestartCleanupEvent>(OnRoundRestart);
    }

    private void OnDamaged(Entity<LimitedItemGiverComponent> ent, ref DamageChangedEvent args)
    {
        // Damage without an origin keeps the attacker recorded earlier.
        if (args.Origin is { } origin)
            _lastAttacker[ent] = Achievements.ResolveAttacker(origin);
    }

    private void OnDestroyed(Entity<LimitedItemGiverComponent> ent, ref DestructionEventArgs args)
    {
        // Removing drops the destroyed entity's entry; if no attacker was recorded, nothing is
        // awarded.
        if (!_lastAttacker.Remove(ent, out var attacker))
            return;

        // An entity without a prototype can't match any condition's prototype list.
        if (Prototype((EntityUid) ent) is not { } proto)
            return;

        foreach (var (achievement, condition) in Entries)
        {
            if (condition.Prototypes.Contains(proto.ID))
                Achievements.AddProgress(attacker, achievement, 1);
        }
    }

    private void OnRoundRestart(RoundRestartCleanupEvent ev)
    {
        _lastAttacker.Clear();
    }
}
