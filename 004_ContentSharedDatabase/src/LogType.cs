namespace Content.Shared.Database;

/// <summary>What an admin log entry is about; stored by value.</summary>
public enum LogType
{
    Painting,
    Chaos,
    ForceFeed,
    SecretDoublePlus,
    Action,
    Chat,
    EntitySpawn,
}

/// <summary>How much an admin log entry matters.</summary>
public enum LogImpact : sbyte
{
    Low = -1,
    Medium = 0,
    High = 1,
}
