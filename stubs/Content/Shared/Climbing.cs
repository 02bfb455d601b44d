// Stand-in for the base game's climbing: Content.Shared.Climbing (what can be climbed; the system named to order drops after it).
namespace Content.Shared.Climbing.Systems
{
    public sealed class ClimbSystem : EntitySystem;
}

namespace Content.Shared.Climbing.Components
{
    /// <summary>Something that can be climbed onto, such as a table.</summary>
    [RegisterComponent]
    public sealed partial class ClimbableComponent : Component;
}
