using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.Disease;

/// <summary>
/// A way a disease spreads.
/// </summary>
[Prototype]
public sealed class DiseaseSpreadPrototype : IPrototype
{
    [IdDataField]
    public string ID { get; private set; } = default!;
}
