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

    /// <summary>Seconds from a game director's first tick to its first midround event.</summary>
    public static readonly CVarDef<float> MinimumTimeUntilFirstEvent =
        CVarDef.Create("gamedirector.minimum_time_until_first_event", 300f, CVar.SERVERONLY);

    /// <summary>Multiplies the chaos budget a game director starts the round with.</summary>
    public static readonly CVarDef<float> RoundstartChaosScoreMultiplier =
        CVarDef.Create("gamedirector.roundstart_chaos_score_multiplier", 1f, CVar.SERVERONLY);
}
