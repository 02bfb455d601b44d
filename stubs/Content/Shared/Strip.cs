// Stand-in for the base game's stripping: Content.Shared.Strip.
using Content.Shared.DoAfter;

namespace Content.Shared.Strip
{
    /// <summary>Takes items off others (named for event order only).</summary>
    public class SharedStrippableSystem : EntitySystem;
}

namespace Content.Shared.Strip.Components
{
    /// <summary>Raised on the stripper when taking an item off someone, or putting one on, ends.</summary>
    public sealed partial class StrippableDoAfterEvent(bool insertOrRemove, bool inventoryOrHand) : DoAfterEvent
    {
        /// <summary>True when putting on, false when taking off.</summary>
        public readonly bool InsertOrRemove = insertOrRemove;

        /// <summary>True for a worn slot, false for a hand.</summary>
        public readonly bool InventoryOrHand = inventoryOrHand;
    }
}
