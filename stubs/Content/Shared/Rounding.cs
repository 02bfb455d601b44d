// Stand-in for the base game's rounding helpers: Content.Shared.Rounding.
namespace Content.Shared.Rounding;

public static class ContentHelpers
{
    /// <summary>Maps 0..max onto the levels 0..levels-1: 0 only when empty, the top level only when full.</summary>
    public static int RoundToLevels(double actual, double max, int levels)
    {
        if (actual >= max)
            return levels - 1;
        if (actual <= 0)
            return 0;
        return Math.Clamp((int) Math.Ceiling(actual / max * (levels - 2)), 1, levels - 2);
    }
}
