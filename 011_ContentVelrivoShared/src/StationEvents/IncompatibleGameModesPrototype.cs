using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.StationEvents;

/// <summary>
/// Keyed by a game rule's id: the rules that may not run in the same round once it has started.
/// </summary>
[Prototype]
public sealed partial class IncompatibleGameModesPrototype : IPrototype
{
    [IdDataField]
    public string ID { get; private set; } = default!;

    [DataField]
    public List<EntProtoId> Modes = new();
}
