/*
 * Gives progress on these achievements when an artifact node with an explosives-trigger effect is
 * activated by a user early in the round. The node-activation handler reads the round duration
 * once. It then gives every condition entry whose time limit has not yet passed progress for that
 * user.
 */
using Content.Server.GameTicking;
using Content.Server.Xenoarchaeology.Artifact.XAE.Components;
using Content.Shared.GameTicking;
using Content.Shared.Xenoarchaeology.Artifact;
using Content.Shared.Xenoarchaeology.Artifact.Components;

namespace Content.Velrivo.Server.Achievements.Conditions;

/// <summary>
/// Handles <see cref="ArtifactExplosionCondition"/>.
/// </summary>
public sealed class ArtifactExplosionConditionSystem : AchievementConditionSystem<ArtifactExplosionCondition>
{
    [Dependency] private readonly GameTicker _ticker = default!;

    public override void Initialize()
    {
        base.Initialize();
        SubscribeLocalEvent<XenoArtifactNodeComponent, XenoArtifactNodeActivatedEvent>(OnActivated);
    }

    private void OnActivated(Entity<XenoArtifactNodeComponent> ent, ref XenoArtifactNodeActivatedEvent args)
    {
        // Activations with no user are ignored, because there is no one to credit. So are nodes
        // without the explosives-trigger component.
        if (args.User is not {} user || !HasComp<XAETriggerExplosivesComponent>(ent))
            return;

        // get time within-round
        var duration = _ticker.RoundDuration();

        foreach (var (prototype, condition) in Entries)
        {
            // The comparison is strict. With the default limit of 7 minutes, an activation at
            // exactly 7:00 still counts, while one at 7:01 is skipped for that entry.
            if (duration > condition.Within)
                continue;

            Achievements.AddProgress(user, prototype);
        }
    }
}
