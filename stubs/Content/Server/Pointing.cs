// Stand-in for the base game's pointing arrows: Content.Server.Pointing.Components.
namespace Content.Server.Pointing.Components
{
    using System.Numerics;

    [RegisterComponent]
    public sealed partial class PointingArrowComponent : Component
    {
        public Vector2 StartPosition;
        public TimeSpan EndTime;
    }
}
