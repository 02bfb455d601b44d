/*
 * Each readonly field is assigned once from its matching primary constructor parameter, and the
 * NetSerializable attribute lets the engine send the event across the network.
 */
using System;
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Lobby;

/// <summary>
/// Carries generic information about the round for the lobby.
/// </summary>
[Serializable, NetSerializable]
public sealed class LobbyRoundInfoEvent(
    int roundId,
    string mapName,
    string modeTitle,
    int playerCount,
    int readyCount
) : EntityEventArgs
{
    public readonly int RoundId = roundId;
    public readonly string MapName = mapName;
    public readonly string ModeTitle = modeTitle;
    /// <summary>
    /// Both counts are stored as given, with no range or ordering check between them.
    /// </summary>
    public readonly int PlayerCount = playerCount;
    public readonly int ReadyCount = readyCount;
}
