/*
 * Holds each connected player's achievement progress in memory, filling it through the user-data
 * load callbacks and flushing it on disconnect. Updates add to a pending delta and set an unlock
 * flag on the entry. SaveEntry sends only those pending changes to the database as increments and
 * then clears them. It also keeps server-wide player and unlock counts for rarity, and it builds
 * the AchievementData that clients receive.
 */
using Content.Velrivo.Shared.Achievements;
using Content.Server.Database;
using JetBrains.Annotations;
using Robust.Shared.IoC;
using Robust.Shared.Log;
using Robust.Shared.Network;
using Robust.Shared.Player;
using Robust.Shared.Prototypes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Content.Velrivo.Server.Achievements;

[UsedImplicitly]
public sealed class AchievementManager : IPostInjectInit
{
    public event Action<ICommonSession, AchievementPrototype>? Unlocked;
    public event Action<ICommonSession>? PlayerLoaded;

    [Dependency] private IServerDbManager _db = default!;
    [Dependency] private UserDbDataManager _userDb = default!;
    [Dependency] private IPrototypeManager _proto = default!;
    [Dependency] private ILogManager _log = default!;

    private ISawmill _sawmill = default!;

    /// <summary>
    /// Keyed by user and then by achievement ID. A user missing here is not loaded or has left, and
    /// progress calls for them are ignored.
    /// </summary>
    private readonly Dictionary<NetUserId, Dictionary<string, AchievementEntry>> _players = new();

    private int _playerCount;
    /// <summary>
    /// RefreshStats replaces this whole dictionary, while Unlock also increments it locally so
    /// rarity includes unlocks made since the last refresh.
    /// </summary>
    private Dictionary<string, int> _unlockCounts = new();

    void IPostInjectInit.PostInject()
    {
        _sawmill = _log.GetSawmill("achievements");
        _userDb.AddOnLoadPlayer(LoadData);
        _userDb.AddOnFinishLoad(FinishLoad);
        _userDb.AddOnPlayerDisconnect(ClientDisconnected);
    }

    /// <summary>
    /// Cancellation is checked after the await, so a cancelled load never installs data; a finished
    /// load replaces any earlier dictionary for the user.
    /// </summary>
    private async Task LoadData(ICommonSession session, CancellationToken cancel)
    {
        var achievements = await _db.GetAchievementProgressAsync(session.UserId, cancel);
        cancel.ThrowIfCancellationRequested();

        var dict = new Dictionary<string, AchievementEntry>();
        foreach (var ach in achievements)
        {
            dict[ach.AchievementId] = new AchievementEntry
            {
                Progress = ach.Progress,
                UnlockedAt = ach.UnlockedAt
            };
        }

        _players[session.UserId] = dict;
    }

    private void FinishLoad(ICommonSession session)
    {
        PlayerLoaded?.Invoke(session);
    }

    /// <summary>
    /// The player is removed first and their entries are flushed afterwards, so progress that
    /// arrives later for that user is dropped.
    /// </summary>
    private void ClientDisconnected(ICommonSession session)
    {
        if (!_players.Remove(session.UserId, out var entries))
            return;

        foreach (var (id, entry) in entries)
        {
            SaveEntry(session.UserId, id, entry);
        }
    }

    public bool IsLoaded(ICommonSession session)
    {
        return _players.ContainsKey(session.UserId);
    }

    public bool IsUnlocked(ICommonSession session, string id)
    {
        return _players.TryGetValue(session.UserId, out var entries)
            && entries.TryGetValue(id, out var entry)
            && entry.UnlockedAt is not null;
    }

    public int CountUnlocked(ICommonSession session, ProtoId<AchievementCategoryPrototype>? category = null)
    {
        if (!_players.TryGetValue(session.UserId, out var entries))
            return 0;

        var count = 0;
        foreach (var (id, entry) in entries)
        {
            if (entry.UnlockedAt is null)
                continue;

            if (!_proto.TryIndex<AchievementPrototype>(id, out var proto))
                continue;

            // A null category counts every unlocked achievement, and IDs with no matching
            // prototype are skipped in either case.
            if (category is { } cat && proto.Category != cat)
                continue;

            count++;
        }

        return count;
    }

    public void AddProgress(ICommonSession session, AchievementPrototype proto, int amount)
    {
        // Non-positive amounts and unloaded players are ignored, and an unlocked achievement takes
        // no further progress.
        if (amount <= 0 || !TryGetEntry(session, proto, out var entry))
            return;
        if (entry.UnlockedAt is not null)
            return;

        entry.Progress += amount;
        // SaveEntry sends PendingDelta as an increment, not the running total.
        entry.PendingDelta += amount;

        if (entry.Progress >= proto.Condition.Count)
            Unlock(session, proto, entry);
    }

    /// <summary>
    /// Sets Progress directly without touching PendingDelta, so SaveEntry writes nothing for this
    /// value unless the achievement unlocks.
    /// </summary>
    public void SetDerivedProgress(ICommonSession session, AchievementPrototype proto, int value)
    {
        if (!TryGetEntry(session, proto, out var entry))
            return;
        if (entry.UnlockedAt is not null)
            return;

        entry.Progress = value;
        if (entry.Progress >= proto.Condition.Count)
            Unlock(session, proto, entry);
    }

    /// <summary>
    /// Creates an empty entry the first time a loaded player touches an achievement, so the method
    /// fails only when the player is not loaded.
    /// </summary>
    private bool TryGetEntry(ICommonSession session, AchievementPrototype proto, out AchievementEntry entry)
    {
        entry = null!;
        if (!_players.TryGetValue(session.UserId, out var entries))
            return false;

        if (!entries.TryGetValue(proto.ID, out var found))
        {
            found = new AchievementEntry();
            entries[proto.ID] = found;
        }

        entry = found;
        return true;
    }

    /// <summary>
    /// Saves at once instead of waiting for disconnect or SaveAll, and counts the unlock locally
    /// before raising Unlocked.
    /// </summary>
    private void Unlock(ICommonSession session, AchievementPrototype proto, AchievementEntry entry)
    {
        entry.UnlockedAt = DateTime.UtcNow;
        entry.PendingUnlock = true;

        SaveEntry(session.UserId, proto.ID, entry);

        _unlockCounts[proto.ID] = _unlockCounts.GetValueOrDefault(proto.ID) + 1;

        _sawmill.Info($"{session.Name} unlocked achievement {proto.ID}");
        Unlocked?.Invoke(session, proto);
    }

    public void SaveAll()
    {
        foreach (var (user, entries) in _players)
        {
            foreach (var (id, entry) in entries)
            {
                SaveEntry(user, id, entry);
            }
        }
    }

    private void SaveEntry(NetUserId user, string id, AchievementEntry entry)
    {
        var delta = entry.PendingDelta;
        // The unlock time is sent only on the first save after unlocking; later saves send
        // progress deltas only.
        var unlockedAt = entry.PendingUnlock ? entry.UnlockedAt : null;

        if (delta == 0 && unlockedAt is null)
            return;

        // Pending state is cleared before the write starts, and the write is not awaited;
        // SaveAsync only logs failures.
        entry.PendingDelta = 0;
        entry.PendingUnlock = false;
        _ = SaveAsync(user, id, delta, unlockedAt);
    }

    private async Task SaveAsync(NetUserId user, string id, int delta, DateTime? unlockedAt)
    {
        try
        {
            await _db.AddAchievementProgressAsync(user, id, delta, unlockedAt);
        }
        catch (Exception e)
        {
            _sawmill.Error($"Failed to save achievement {id} for {user}: {e}");
        }
    }

    public async Task RefreshStats()
    {
        try
        {
            var (count, unlocks) = await _db.GetAchievementStatsAsync();
            _playerCount = count;
            _unlockCounts = unlocks;
        }
        catch (Exception e)
        {
            _sawmill.Error($"Failed to load achievement stats: {e}");
        }
    }

    /// <summary>
    /// Example: 40 unlocks among 200 counted players gives 0.2. With no stats loaded the count is 0
    /// and the result is 0. Clamp stops local increments from going past 1.
    /// </summary>
    public float GetRarity(string id)
    {
        if (_playerCount <= 0)
            return 0f;

        var unlocks = _unlockCounts.GetValueOrDefault(id);
        return Math.Clamp((float)unlocks / _playerCount, 0f, 1f);
    }

    public AchievementData BuildData(ICommonSession session, AchievementPrototype proto)
    {
        AchievementEntry? entry = null;
        if (_players.TryGetValue(session.UserId, out var entries))
            entries.TryGetValue(proto.ID, out entry);

        // A hidden achievement shows its name, description and icon only once unlocked, and those
        // fields are null before then.
        var visible = entry?.UnlockedAt is not null || !proto.Hidden;

        // Progress is capped at the required count, so 12 of 10 is sent as 10.
        return new AchievementData(
            proto.ID,
            visible ? proto.Name.Id : null,
            visible ? proto.Description.Id : null,
            visible ? proto.Icon : null,
            proto.Category,
            Math.Min(entry?.Progress ?? 0, proto.Condition.Count),
            proto.Condition.Count,
            entry?.UnlockedAt,
            GetRarity(proto.ID));
    }

    public List<AchievementData> BuildState(ICommonSession session)
    {
        return _proto.EnumeratePrototypes<AchievementPrototype>()
            .Select(proto => BuildData(session, proto))
            .ToList();
    }

    private sealed class AchievementEntry
    {
        public int Progress;
        public DateTime? UnlockedAt;
        /// <summary>
        /// PendingDelta and PendingUnlock hold changes not yet sent to the database, and Progress
        /// and UnlockedAt hold the in-memory state.
        /// </summary>
        public int PendingDelta;
        public bool PendingUnlock;
    }
}
