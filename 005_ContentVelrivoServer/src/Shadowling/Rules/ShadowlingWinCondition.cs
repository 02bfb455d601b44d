namespace Content.Velrivo.Server.Shadowling.Rules;

/// <summary>How a shadowling round was won; no value is named yet.</summary>
public enum ShadowlingWinCondition : byte;
