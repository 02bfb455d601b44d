// Stand-in for the base game's random helpers: Content.Shared.Random (+ .Helpers).
using Content.Shared.Dataset;
using Robust.Shared.Prototypes;
using Robust.Shared.Random;

namespace Content.Shared.Random
{
    [Prototype]
    public sealed partial class WeightedRandomPrototype : IPrototype
    {
        [IdDataField] public string ID { get; private set; } = default!;
    }
}

namespace Content.Shared.Random.Helpers
{

public static class SharedRandomExtensions
{
    /// <summary>A random one of the dataset's localization ids.</summary>
    public static string Pick(this IRobustRandom random, LocalizedDatasetPrototype dataset) => random.Pick(dataset.Values);

    /// <summary>One seed from several numbers, the same on every machine (unlike HashCode).</summary>
    public static int HashCodeCombine(params int[] values)
    {
        var hash = 17;
        foreach (var value in values)
            hash = unchecked(hash * 31 + value);
        return hash;
    }
}
}
