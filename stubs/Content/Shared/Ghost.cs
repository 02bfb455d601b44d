// Stand-in for the base game's ghosts: Content.Shared.Ghost.
namespace Content.Shared.Ghost;

[RegisterComponent]
public sealed partial class GhostComponent : Component
{
    /// <summary>A ghost that left a body it can go back to.</summary>
    [DataField]
    public bool CanReturnToBody;
}

/// <summary>Raised on an entity a ghost spooks; what reacts marks it handled.</summary>
public sealed class GhostBooEvent : HandledEntityEventArgs;
