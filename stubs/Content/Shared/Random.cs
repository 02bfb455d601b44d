// Stand-in for the base game's random helpers and weighted tables: Content.Shared.Random (+ .Helpers).
using Content.Shared.Dataset;
using Robust.Shared.Prototypes;
using Robust.Shared.Random;

namespace Content.Shared.Random
{
    /// <summary>Ids with weights.</summary>
    [Prototype]
    public sealed partial class WeightedRandomPrototype : IPrototype
    {
        [IdDataField]
        public string ID { get; private set; } = default!;

        [DataField]
        public Dictionary<string, float> Weights = new();
    }
}

namespace Content.Shared.Random.Helpers
{
    public static class SharedRandomExtensions
    {
        /// <summary>A random one of the dataset's localization ids.</summary>
        public static string Pick(this IRobustRandom random, LocalizedDatasetPrototype dataset) => random.Pick(dataset.Values);

        /// <summary>A key, each as likely as its share of the weights' sum.</summary>
        public static T Pick<T>(this IRobustRandom random, Dictionary<T, float> weights) where T : notnull
        {
            var roll = random.NextFloat() * weights.Values.Sum();
            foreach (var (key, weight) in weights)
            {
                if (roll < weight)
                    return key;
                roll -= weight;
            }

            return weights.Last(w => w.Value > 0).Key;
        }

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
