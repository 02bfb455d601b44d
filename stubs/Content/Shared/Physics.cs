// Stand-in for the base game's collision layers: Content.Shared.Physics.
namespace Content.Shared.Physics
{
    /// <summary>
    /// Only some of the base game's collision layers and masks exist here; the base game defines
    /// more.
    /// </summary>
    [Flags]
    public enum CollisionGroup
    {
        None = 0,
        Opaque = 1 << 0,
        Impassable = 1 << 1,
        MidImpassable = 1 << 2,
        HighImpassable = 1 << 3,
        LowImpassable = 1 << 4,
        GhostImpassable = 1 << 5,
        BulletImpassable = 1 << 6,
        InteractImpassable = 1 << 7,

        MobMask = Impassable | MidImpassable | HighImpassable | LowImpassable,
    }
}
