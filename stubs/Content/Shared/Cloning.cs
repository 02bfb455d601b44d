// Stand-in for the base game's cloning: Content.Shared.Cloning (settings, the attempt and done events).
namespace Content.Shared.Cloning.Events
{
    /// <summary>Raised on the original when a clone of it is made.</summary>
    [ByRefEvent]
    public record struct CloningEvent;

    /// <summary>Raised on the original before a copy is made; cancelling vetoes it.</summary>
    [ByRefEvent]
    public record struct CloningAttemptEvent(Content.Shared.Cloning.CloningSettingsPrototype Settings, bool Cancelled);
}

namespace Content.Shared.Cloning
{
    using Robust.Shared.Prototypes;

    /// <summary>How a copy is made: the components copied from the original.</summary>
    [Prototype("cloningSettings")]
    public sealed partial class CloningSettingsPrototype : IPrototype
    {
        [IdDataField]
        public string ID { get; private set; } = default!;

        [DataField]
        public HashSet<string> Components = new();
    }
}
