// Stand-in for the base game's wielding: Content.Shared.Wieldable.
using Content.Shared.Wieldable.Components;

namespace Content.Shared.Wieldable.Components
{
    [RegisterComponent]
    public sealed partial class WieldableComponent : Component
    {
        [ViewVariables]
        public bool Wielded;
    }
}

namespace Content.Shared.Wieldable
{
    public sealed class ItemWieldedEvent : EntityEventArgs;

    public sealed class ItemUnwieldedEvent : EntityEventArgs;
}

namespace Content.Shared.Wieldable
{
    /// <summary>Named for the order of event handlers only.</summary>
    public sealed class SharedWieldableSystem : EntitySystem;
}
