/*
 * Base for systems that handle one condition type T. It caches every achievement prototype whose
 * condition is a T, rebuilding the cache at startup and whenever achievement prototypes are
 * reloaded. Subclasses then pass progress for all of those achievements to AchievementSystem
 * together.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Prototypes;
using System.Collections.Generic;

namespace Content.Velrivo.Server.Achievements;

public abstract class AchievementConditionSystem<T> : EntitySystem where T : AchievementCondition
{
    [Dependency] protected AchievementSystem Achievements = default!;
    [Dependency] private IPrototypeManager _proto = default!;

    /// <summary>
    /// Pairs each prototype with its condition already cast to T, so subclasses can read condition
    /// fields without casting again.
    /// </summary>
    protected readonly List<(AchievementPrototype Prototype, T Comp)> Entries = new();

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<PrototypesReloadedEventArgs>(OnPrototypesReloaded);

        Rebuild();
    }

    private void OnPrototypesReloaded(PrototypesReloadedEventArgs args)
    {
        // Reloads that touch only other prototype kinds leave the cache as it is.
        if (args.WasModified<AchievementPrototype>())
            Rebuild();
    }

    private void Rebuild()
    {
        Entries.Clear();

        foreach (var proto in _proto.EnumeratePrototypes<AchievementPrototype>())
        {
            if (proto.Condition is T condition)
                Entries.Add((proto, condition));
        }
    }

    /// <summary>
    /// Each matching achievement gets the same amount, whatever its condition fields say.
    /// </summary>
    protected void ProgressAll(EntityUid player, int amount = 1)
    {
        foreach (var (proto, _) in Entries)
        {
            Achievements.AddProgress(player, proto, amount);
        }
    }
}
