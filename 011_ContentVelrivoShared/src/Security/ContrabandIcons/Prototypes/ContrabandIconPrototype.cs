using Robust.Shared.Prototypes;

namespace Content.Shared._Velrivo.Security.ContrabandIcons.Prototypes;

/// <summary>
/// The status icon shown over visible contraband.
/// </summary>
[Prototype]
public sealed class ContrabandIconPrototype : IPrototype
{
    [IdDataField]
    public string ID { get; private set; } = default!;
}
