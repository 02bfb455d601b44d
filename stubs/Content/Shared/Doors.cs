// Stand-in for the base game's doors and prying: Content.Shared.Doors.Components, Content.Shared.Doors.Systems, Content.Shared.Prying.Components.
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

namespace Content.Shared.Doors.Systems
{
    using Content.Shared.Doors.Components;
    using Content.Shared.Interaction;
    using Robust.Shared.Physics.Events;

    /// <summary>A closed door's body blocks; activating a closed door opens it, and an open one lets bodies through.</summary>
    public sealed class SharedDoorSystem : EntitySystem
    {
        public override void Initialize()
        {
            base.Initialize();
            SubscribeLocalEvent<DoorComponent, ActivateInWorldEvent>(OnActivate);
            SubscribeLocalEvent<DoorComponent, PreventCollideEvent>(OnPreventCollide);
        }

        private void OnActivate(Entity<DoorComponent> ent, ref ActivateInWorldEvent args)
        {
            if (args.Handled || ent.Comp.State != DoorState.Closed)
                return;
            ent.Comp.State = DoorState.Open;
            Dirty(ent);
            args.Handled = true;
        }

        private void OnPreventCollide(Entity<DoorComponent> ent, ref PreventCollideEvent args)
        {
            if (ent.Comp.State == DoorState.Open)
                args.Cancelled = true;
        }
    }
}

namespace Content.Shared.Prying.Components
{
    /// <summary>Raised on what was pried open; User pried it.</summary>
    [ByRefEvent]
    public readonly record struct PriedEvent(EntityUid User);
}
