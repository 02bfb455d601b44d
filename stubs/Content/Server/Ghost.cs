// Stand-in for the base game's server ghosts: Content.Server.Ghost.
using Content.Shared.Ghost;

namespace Content.Server.Ghost
{
    public sealed class GhostSystem : EntitySystem
    {
        /// <summary>Spooks the entity; true when something on it reacted.</summary>
        public bool DoGhostBooEvent(EntityUid target)
        {
            var ev = new GhostBooEvent();
            RaiseLocalEvent(target, ev);
            return ev.Handled;
        }
    }
}

namespace Content.Server.Ghost.Roles.Components
{
    /// <summary>A body a ghost may take.</summary>
    [RegisterComponent]
    public sealed partial class GhostRoleComponent : Component;

    [RegisterComponent]
    public sealed partial class GhostTakeoverAvailableComponent : Component;
}
