/*
 * Progresses every weld-door achievement by one for the user when a weld on a door finishes with
 * the door left welded.
 */
using Content.Velrivo.Server.Achievements.Conditions;
using Content.Shared.Doors.Components;
using Content.Shared.Tools.Components;
using Content.Shared.Tools.Systems;
using Robust.Shared.GameObjects;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class WeldDoorConditionSystem : AchievementConditionSystem<WeldDoorCondition>
{
    public override void Initialize()
    {
        base.Initialize();

        // Ordered after WeldableSystem so the welded state read below already reflects this weld.
        SubscribeLocalEvent<DoorComponent, WeldFinishedEvent>(OnWeldFinished, after: [typeof(WeldableSystem)]);
    }

    private void OnWeldFinished(Entity<DoorComponent> ent, ref WeldFinishedEvent args)
    {
        if (args.Cancelled)
            return;

        // A finished weld that leaves the door unwelded, or a door without a weldable component,
        // does not count.
        if (!TryComp(ent, out WeldableComponent? weldable) || !weldable.IsWelded)
            return;

        ProgressAll(args.User, 1);
    }
}
