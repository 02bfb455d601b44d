using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.Wraith.Components.Mobs;

/// <summary>
/// A form a diseased rat can evolve into.
/// </summary>
[Prototype]
public sealed class DiseasedRatFormUnlockPrototype : IPrototype
{
    [IdDataField]
    public string ID { get; private set; } = default!;

    [DataField]
    public EntProtoId Form;
}
