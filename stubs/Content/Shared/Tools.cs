// Stand-in for the base game's tools: Content.Shared.Tools. A tool lists the qualities it has; a weld that finishes welds or unwelds.
using Content.Shared.Tools;
using Robust.Shared.Prototypes;

namespace Content.Shared.Tools
{
    [Prototype]
    public sealed class ToolQualityPrototype : IPrototype
    {
        [IdDataField] public string ID { get; private set; } = default!;
    }
}

namespace Content.Shared.Tools.Components
{
    [RegisterComponent]
    public sealed partial class ToolComponent : Component
    {
        [DataField] public HashSet<ProtoId<ToolQualityPrototype>> Qualities = new();
    }

    /// <summary>Raised on a tool before its user uses it; cancelled, it does nothing.</summary>
    public sealed class ToolUseAttemptEvent(EntityUid user) : CancellableEntityEventArgs
    {
        public readonly EntityUid User = user;
    }

    [RegisterComponent]
    public sealed partial class WeldableComponent : Component
    {
        [DataField]
        public bool IsWelded;
    }
}

namespace Content.Shared.Tools.Systems
{
    using Content.Shared.DoAfter;
    using Content.Shared.Tools.Components;

    /// <summary>Raised on what is being welded when the weld ends.</summary>
    public sealed partial class WeldFinishedEvent : SimpleDoAfterEvent;

    public sealed class WeldableSystem : EntitySystem
    {
        public override void Initialize()
        {
            SubscribeLocalEvent<WeldableComponent, WeldFinishedEvent>((Entity<WeldableComponent> ent, ref WeldFinishedEvent args) =>
            {
                if (!args.Cancelled)
                    ent.Comp.IsWelded = !ent.Comp.IsWelded;
            });
        }
    }

    public class SharedToolSystem : EntitySystem
    {
        public bool HasQuality(EntityUid uid, ProtoId<ToolQualityPrototype> quality, ToolComponent? tool = null)
            => Resolve(uid, ref tool, false) && tool.Qualities.Contains(quality);
    }
}
