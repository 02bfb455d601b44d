// Stand-in for the engine's random: Robust.Shared.Random. Seedable, on System.Random.
using System.Numerics;
using Robust.Shared.Maths;

namespace Robust.Shared.Random;

public interface IRobustRandom
{
    System.Random GetRandom();
    void SetSeed(int seed);
    float NextFloat();
    float NextFloat(float minValue, float maxValue);
    float NextFloat(float maxValue);
    double NextDouble();
    int Next();
    int Next(int maxValue);
    int Next(int minValue, int maxValue);
    TimeSpan Next(TimeSpan minTime, TimeSpan maxTime);
    TimeSpan Next(TimeSpan maxTime);
    bool Prob(float chance);
    T Pick<T>(IReadOnlyList<T> list);
    T Pick<T>(List<T> list);
    T PickAndTake<T>(IList<T> list);
    void Shuffle<T>(IList<T> list);
    Angle NextAngle();
    Vector2 NextVector2(float maxMagnitude = 1f);
}

public sealed class RobustRandom : IRobustRandom
{
    private System.Random _random = new();

    public System.Random GetRandom() => _random;
    public void SetSeed(int seed) => _random = new System.Random(seed);
    public float NextFloat() => _random.NextSingle();
    public float NextFloat(float minValue, float maxValue) => minValue + (maxValue - minValue) * _random.NextSingle();
    public float NextFloat(float maxValue) => maxValue * _random.NextSingle();
    public double NextDouble() => _random.NextDouble();
    public int Next() => _random.Next();
    public int Next(int maxValue) => _random.Next(maxValue);
    public int Next(int minValue, int maxValue) => _random.Next(minValue, maxValue);
    public TimeSpan Next(TimeSpan minTime, TimeSpan maxTime) => minTime + (maxTime - minTime) * _random.NextDouble();
    public TimeSpan Next(TimeSpan maxTime) => maxTime * _random.NextDouble();
    public bool Prob(float chance) => _random.NextDouble() < chance;
    public T Pick<T>(IReadOnlyList<T> list) => list[_random.Next(list.Count)];
    public T Pick<T>(List<T> list) => list[_random.Next(list.Count)];

    public T PickAndTake<T>(IList<T> list)
    {
        var index = _random.Next(list.Count);
        var item = list[index];
        list.RemoveAt(index);
        return item;
    }

    public void Shuffle<T>(IList<T> list)
    {
        for (var n = list.Count - 1; n > 0; n--)
        {
            var k = _random.Next(n + 1);
            (list[k], list[n]) = (list[n], list[k]);
        }
    }

    public Angle NextAngle() => new(_random.NextDouble() * Math.PI * 2);

    public Vector2 NextVector2(float maxMagnitude = 1f) => NextAngle().RotateVec(new Vector2(NextFloat(maxMagnitude), 0));
}

public static class RandomExtensions
{
    public static T Pick<T>(this IRobustRandom random, ICollection<T> collection) => collection.ElementAt(random.Next(collection.Count));

    public static double NextDouble(this IRobustRandom random, double minValue, double maxValue)
        => minValue + (maxValue - minValue) * random.NextDouble();

    public static float NextFloat(this System.Random random, float minValue, float maxValue)
        => minValue + (maxValue - minValue) * random.NextSingle();

    public static float NextFloat(this System.Random random) => random.NextSingle();

    public static bool Prob(this System.Random random, float chance) => random.NextDouble() < chance;

    public static T Pick<T>(this System.Random random, IReadOnlyList<T> list) => list[random.Next(list.Count)];

    /// <summary>A point in the unit disc's annulus between the two radii, at a uniform angle.</summary>
    public static Vector2 NextPolarVector2(this System.Random random, float minMagnitude, float maxMagnitude)
    {
        var angle = new Angle(random.NextDouble() * Math.PI * 2);
        return angle.RotateVec(new Vector2(random.NextFloat(minMagnitude, maxMagnitude), 0));
    }
}
