// Stand-in for the engine's localization: Robust.Shared.Localization. Gives the id with its arguments after it.
using System.Globalization;

namespace Robust.Shared.Localization;

[Serializable]
public readonly record struct LocId(string Id)
{
    public static implicit operator string(LocId id) => id.Id;
    public static implicit operator LocId(string id) => new(id);
    public override string ToString() => Id;
}

public interface ILocalizationManager
{
    string GetString(string id, params (string, object)[] args);
}

public sealed class LocalizationManager : ILocalizationManager
{
    public string GetString(string id, params (string, object)[] args) => Loc.Format(id, args);
}

public static class Loc
{
    public static string GetString(string id) => id;

    public static string GetString(string id, params (string, object)[] args) => Format(id, args);

    /// <summary>
    /// Arguments are appended rather than filled into a translated message, as the engine does: id
    /// greet with ("count", 1.5) gives "greet (count: 1.5)".
    /// </summary>
    internal static string Format(string id, (string, object)[] args)
    {
        if (args.Length == 0)
            return id;
        var parts = args.Select(a => $"{a.Item1}: {Convert.ToString(a.Item2, CultureInfo.InvariantCulture)}");
        return $"{id} ({string.Join(", ", parts)})";
    }
}
