// Stand-in for the base game's triggers: Content.Shared.Trigger. A trigger is raised on the item and recorded.
using Content.Shared.Trigger.Components;

namespace Content.Shared.Trigger.Components
{
    /// <summary>An item that goes off with <see cref="KeyOut"/> once its timer runs out.</summary>
    [RegisterComponent]
    public sealed partial class TimerTriggerComponent : Component
    {
        [DataField]
        public string? KeyOut;

        /// <summary>Who primed it.</summary>
        [ViewVariables]
        public EntityUid? User;
    }

    /// <summary>On a timer item while its timer runs.</summary>
    [RegisterComponent]
    public sealed partial class ActiveTimerTriggerComponent : Component;
}

namespace Content.Shared.Trigger
{
    /// <summary>Raised on an item when it is triggered.</summary>
    [ByRefEvent]
    public record struct TriggerEvent(EntityUid? User, string? Key)
    {
        public bool Handled;
    }
}

namespace Content.Shared.Trigger.Systems
{
    public sealed class TriggerSystem : EntitySystem
    {
        /// <summary>Every trigger, in order: the item, who set it off and the key.</summary>
        public readonly List<(EntityUid Item, EntityUid? User, string? Key)> Triggered = new();

        public bool Trigger(EntityUid trigger, EntityUid? user = null, string? key = null)
        {
            Triggered.Add((trigger, user, key));
            Log.Debug($"trigger {ToPrettyString(trigger)} by {ToPrettyString(user)} with key {key}");
            var ev = new TriggerEvent(user, key);
            RaiseLocalEvent(trigger, ref ev);
            return ev.Handled;
        }
    }
}
