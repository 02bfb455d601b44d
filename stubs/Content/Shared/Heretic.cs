// Stand-in for the base game's heretics: Content.Shared.Heretic. The heretic's state is kept on the mind.
namespace Content.Shared.Heretic
{
    [RegisterComponent]
    public sealed partial class HereticComponent : Component
    {
        [DataField]
        public bool Ascended;

        /// <summary>The path the heretic follows.</summary>
        [DataField]
        public string? CurrentPath;
    }

    /// <summary>Raised on the heretic's mind when it ascends.</summary>
    [ByRefEvent]
    public readonly record struct EventHereticAscension;
}

namespace Content.Shared.Heretic.Prototypes
{
    internal static class NamespaceMarker;
}
