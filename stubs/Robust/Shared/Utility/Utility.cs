// Stand-in for the engine's resource paths and markup text: Robust.Shared.Utility.
namespace Robust.Shared.Utility;

/// <summary>A path inside the game's resources, always with forward slashes.</summary>
[Serializable]
public readonly record struct ResPath(string CanonPath)
{
    public override string ToString() => CanonPath;
}

public static class FormattedMessage
{
    /// <summary>Escapes markup brackets so the text shows as typed.</summary>
    public static string EscapeText(string text) => text.Replace("\\", "\\\\").Replace("[", "\\[");
}

public static class EnumerableExtensions
{
    /// <summary>The first element, or null when there is none.</summary>
    public static T? FirstOrNull<T>(this IEnumerable<T> source) where T : struct
    {
        foreach (var item in source)
            return item;
        return null;
    }
}
