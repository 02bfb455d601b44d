namespace Content.Shared.Database;

/// <summary>
/// What an admin log entry is about. Stored as its number, so members keep their values.
/// </summary>
public enum LogType
{
    Chaos = 1,
    ForceFeed = 2,
    SecretDoublePlus = 3,
}

/// <summary>
/// How much an admin log entry matters.
/// </summary>
public enum LogImpact : sbyte
{
    Medium = 0,
    High = 1,
}
