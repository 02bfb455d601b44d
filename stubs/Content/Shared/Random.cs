// Stand-in for the base game's random helpers: Content.Shared.Random.Helpers.
namespace Content.Shared.Random.Helpers;

public static class SharedRandomExtensions
{
    /// <summary>One seed from several numbers, the same on every machine (unlike HashCode).</summary>
    public static int HashCodeCombine(params int[] values)
    {
        var hash = 17;
        foreach (var value in values)
            hash = unchecked(hash * 31 + value);
        return hash;
    }
}
