/*
 * Defines the two possible winners as byte-backed enum values.
 */
namespace Content.Server.Database;

public enum BiStatWinner : byte
{
    /// <summary>
    /// Implicit values follow declaration order: Crew is 0, Antagonist is 1.
    /// </summary>
    Crew,
    Antagonist,
}
