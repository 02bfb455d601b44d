/*
 * Gives progress when a body's suicide ghost event fires. The handler runs before SuicideSystem so
 * the event is still unhandled; events already handled, and bodies tagged CannotSuicide, give no
 * progress.
 */
using Content.Server.Chat;
using Content.Shared.Body.Components;
using Content.Shared.Interaction.Events;
using Content.Shared.Tag;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class SuicideConditionSystem : AchievementConditionSystem<SuicideCondition>
{
    [Dependency] private readonly TagSystem _tag = default!;

    private static readonly ProtoId<TagPrototype> CannotSuicideTag = "CannotSuicide";

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<BodyComponent, SuicideGhostEvent>(OnSuicideGhost, before: [typeof(SuicideSystem)]);
    }

    private void OnSuicideGhost(Entity<BodyComponent> ent, ref SuicideGhostEvent args)
    {
        if (args.Handled || _tag.HasTag(ent, CannotSuicideTag))
            return;

        ProgressAll(ent);
    }
}
