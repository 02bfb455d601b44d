using Robust.Shared.Configuration;

namespace Content.Velrivo.Common.CCVar;

[CVarDefs]
public static class GoobCVars
{
    /// <summary>Whether players make progress on achievements.</summary>
    public static readonly CVarDef<bool> AchievementsEnabled =
        CVarDef.Create("achievements.enabled", true, CVar.SERVERONLY);

    /// <summary>Seconds between saves of achievement progress to the database.</summary>
    public static readonly CVarDef<float> AchievementsSaveInterval =
        CVarDef.Create("achievements.save_interval", 60f, CVar.SERVERONLY);

    /// <summary>Comma-separated game preset ids whose rounds give no achievement progress.</summary>
    public static readonly CVarDef<string> AchievementsExcludedPresets =
        CVarDef.Create("achievements.excluded_presets", "", CVar.SERVERONLY);

    /// <summary>Comma-separated map ids whose rounds give no achievement progress.</summary>
    public static readonly CVarDef<string> AchievementsExcludedMaps =
        CVarDef.Create("achievements.excluded_maps", "", CVar.SERVERONLY);
}
