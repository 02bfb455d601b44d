// Stand-in for the base game's tools: Content.Shared.Tools. A tool lists the qualities it has.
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
}

namespace Content.Shared.Tools.Systems
{
    using Content.Shared.Tools.Components;

    public class SharedToolSystem : EntitySystem
    {
        public bool HasQuality(EntityUid uid, ProtoId<ToolQualityPrototype> quality, ToolComponent? tool = null)
            => Resolve(uid, ref tool, false) && tool.Qualities.Contains(quality);
    }
}
