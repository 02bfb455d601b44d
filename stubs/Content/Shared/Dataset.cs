// Stand-in for the base game's datasets: Content.Shared.Dataset.
using Robust.Shared.Prototypes;

namespace Content.Shared.Dataset;

/// <summary>Localization ids of lines to pick from.</summary>
[Prototype]
public sealed partial class LocalizedDatasetPrototype : IPrototype
{
    [IdDataField]
    public string ID { get; private set; } = default!;

    /// <summary>The localization ids it holds.</summary>
    [DataField]
    public List<string> Values = new();
}
