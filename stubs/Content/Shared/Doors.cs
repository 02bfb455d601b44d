// Stand-in for the base game's doors and prying: Content.Shared.Doors.Components, Content.Shared.Prying.Components.
namespace Content.Shared.Doors.Components
{
    [RegisterComponent]
    public sealed partial class DoorComponent : Component
    {
        [DataField]
        public DoorState State = DoorState.Closed;
    }

    public enum DoorState : byte
    {
        Closed,
        Open,
    }

    /// <summary>The do-after of prying a door open.</summary>
    public sealed partial class DoorPryDoAfterEvent : Content.Shared.DoAfter.SimpleDoAfterEvent;

    [RegisterComponent]
    public sealed partial class AirlockComponent : Component;
}

namespace Content.Shared.Prying.Components
{
    /// <summary>Raised on what was pried open; User pried it.</summary>
    [ByRefEvent]
    public readonly record struct PriedEvent(EntityUid User);
}
