// Stand-in for the base game's xeno artifacts: Content.Shared.Xenoarchaeology.Artifact.
namespace Content.Shared.Xenoarchaeology.Artifact.Components
{
    /// <summary>One node of an artifact.</summary>
    [RegisterComponent]
    public sealed partial class XenoArtifactNodeComponent : Component;
}

namespace Content.Shared.Xenoarchaeology.Artifact
{
    /// <summary>Raised on a node when it activates; User set it off, if anyone.</summary>
    [ByRefEvent]
    public readonly record struct XenoArtifactNodeActivatedEvent(EntityUid? User);
}
