// Stand-in for the base game's objectives: Content.Shared.Objectives (an objective is an entity; its progress comes from its components).
using Content.Shared.Mind;
using Content.Shared.Objectives.Components;

namespace Content.Shared.Objectives.Components
{
    /// <summary>Raised on an objective before a mind is given it; a requirement that fails cancels it.</summary>
    [ByRefEvent]
    public record struct RequirementCheckEvent(EntityUid MindId, MindComponent Mind, bool Cancelled = false);

    /// <summary>Raised on an objective for its progress, 0 to 1.</summary>
    [ByRefEvent]
    public record struct ObjectiveGetProgressEvent(EntityUid MindId, MindComponent Mind, float? Progress = null);

    /// <summary>On an item that an objective asks someone to steal.</summary>
    [RegisterComponent]
    public sealed partial class StealTargetComponent : Component;
}

namespace Content.Shared.Objectives.Systems
{
    public sealed class SharedObjectivesSystem : EntitySystem
    {
        public bool IsCompleted(EntityUid uid, Entity<MindComponent> mind)
        {
            var ev = new ObjectiveGetProgressEvent(mind.Owner, mind.Comp);
            RaiseLocalEvent(uid, ref ev);
            return ev.Progress >= 0.999f;
        }
    }
}
