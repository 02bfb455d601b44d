// Stand-in for the base game's play time tracking: Content.Server.Players.PlayTimeTracking. The host adds each tick to "Overall" for players in game; times are kept per user while the server runs.
using System.Diagnostics.CodeAnalysis;
using Robust.Server.Player;
using Robust.Shared.Enums;
using Robust.Shared.Network;
using Robust.Shared.Player;

namespace Content.Server.Players.PlayTimeTracking;

public sealed class PlayTimeTrackingManager
{
    [Dependency] private readonly IPlayerManager _players = default!;

    private readonly Dictionary<NetUserId, Dictionary<string, TimeSpan>> _times = new();

    /// <summary>Raised after a player's times change.</summary>
    public event Action<ICommonSession>? SessionPlayTimeUpdated;

    public bool TryGetTrackerTimes(ICommonSession session, [NotNullWhen(true)] out Dictionary<string, TimeSpan>? times)
        => _times.TryGetValue(session.UserId, out times);

    public void AddTimeToTracker(ICommonSession session, string tracker, TimeSpan time)
    {
        if (!_times.TryGetValue(session.UserId, out var times))
            _times[session.UserId] = times = new();
        times[tracker] = times.GetValueOrDefault(tracker) + time;
        SessionPlayTimeUpdated?.Invoke(session);
    }

    public void Update(TimeSpan frameTime)
    {
        foreach (var session in _players.Sessions.Where(s => s.Status == SessionStatus.InGame).ToList())
            AddTimeToTracker(session, "Overall", frameTime);
    }
}
