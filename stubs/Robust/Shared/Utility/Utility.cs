// Stand-in for the engine's resource paths and markup text: Robust.Shared.Utility.
namespace Robust.Shared.Utility;

/// <summary>A path inside the game's resources, always with forward slashes.</summary>
[Serializable]
public readonly record struct ResPath(string CanonPath)
{
    public override string ToString() => CanonPath;
}

/// <summary>Markup text built piece by piece: text, and colours pushed and popped.</summary>
public sealed class FormattedMessage
{
    private readonly System.Text.StringBuilder _markup = new();
    private readonly Stack<string> _open = new();

    /// <summary>Escapes markup brackets so the text shows as typed.</summary>
    public static string EscapeText(string text) => text.Replace("\\", "\\\\").Replace("[", "\\[");

    public void AddText(string text) => _markup.Append(EscapeText(text));

    public void PushColor(Robust.Shared.Maths.Color color)
    {
        _markup.Append($"[color=#{(int) (color.R * 255):x2}{(int) (color.G * 255):x2}{(int) (color.B * 255):x2}]");
        _open.Push("color");
    }

    public void Pop()
    {
        if (_open.TryPop(out var tag))
            _markup.Append($"[/{tag}]");
    }

    public string ToMarkup() => _markup.ToString();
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
