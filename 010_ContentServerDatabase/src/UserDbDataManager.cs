/*
 * Keeps, per user id, the cancellation source of the load in progress, so that a reconnect or a
 * disconnect can cancel it. Callbacks are registered up front. Status changes then start Load on
 * connect or run Disconnected on leave, and both lock the same dictionary.
 */
using Robust.Shared.Enums;
using Robust.Shared.IoC;
using Robust.Shared.Log;
using Robust.Shared.Network;
using Robust.Shared.Player;

namespace Content.Server.Database;

/// <summary>
/// Runs the per-player database callbacks: the loads when a player connects, the finish-load callbacks once every
/// load is done, and the disconnect callbacks when the player leaves. A disconnect cancels a load still running.
/// </summary>
public sealed class UserDbDataManager
{
    [Dependency] private readonly ISharedPlayerManager _playerManager = default!;
    [Dependency] private readonly ILogManager _logManager = default!;

    /// <summary>
    /// All load callbacks of a player run concurrently and share one token.
    /// </summary>
    private readonly List<Func<ICommonSession, CancellationToken, Task>> _onLoadPlayer = new();
    private readonly List<Action<ICommonSession>> _onFinishLoad = new();
    private readonly List<Action<ICommonSession>> _onPlayerDisconnect = new();
    private readonly Dictionary<NetUserId, CancellationTokenSource> _loading = new();

    private ISawmill _sawmill = default!;

    public void Initialize()
    {
        _sawmill = _logManager.GetSawmill("db");
        // Must run before any player connects; a player who connected earlier gets no load.
        _playerManager.PlayerStatusChanged += OnPlayerStatusChanged;
    }

    public void AddOnLoadPlayer(Func<ICommonSession, CancellationToken, Task> action) => _onLoadPlayer.Add(action);

    public void AddOnFinishLoad(Action<ICommonSession> action) => _onFinishLoad.Add(action);

    public void AddOnPlayerDisconnect(Action<ICommonSession> action) => _onPlayerDisconnect.Add(action);

    private void OnPlayerStatusChanged(object? sender, SessionStatusEventArgs e)
    {
        if (e.NewStatus == SessionStatus.Connected)
            _ = Load(e.Session);
        else if (e.NewStatus == SessionStatus.Disconnected)
            Disconnected(e.Session);
    }

    private async Task Load(ICommonSession session)
    {
        var cts = new CancellationTokenSource();
        lock (_loading)
        {
            // A second connect by the same user cancels the first load, so only the newest load
            // can reach the finish callbacks.
            if (_loading.Remove(session.UserId, out var old))
                old.Cancel();
            _loading[session.UserId] = cts;
        }

        try
        {
            await Task.WhenAll(_onLoadPlayer.Select(load => load(session, cts.Token)));
            // A callback that ignores the token may still complete after a disconnect; this check
            // keeps the finish callbacks from running for a player who left.
            cts.Token.ThrowIfCancellationRequested();
            foreach (var finish in _onFinishLoad)
                finish(session);
        }
        catch (OperationCanceledException)
        {
            _sawmill.Info($"Load of {session.Name} cancelled: the player left.");
        }
        catch (Exception ex)
        {
            _sawmill.Error($"Load of {session.Name} failed: {ex}");
        }
        finally
        {
            lock (_loading)
            {
                // The entry is removed only if it is still this load's source: a newer load may
                // have replaced it, and that load must stay cancellable.
                if (_loading.TryGetValue(session.UserId, out var current) && current == cts)
                    _loading.Remove(session.UserId);
            }
            cts.Dispose();
        }
    }

    private void Disconnected(ICommonSession session)
    {
        lock (_loading)
        {
            if (_loading.Remove(session.UserId, out var cts))
                cts.Cancel();
        }

        // Disconnect callbacks run whether or not a load was running or had finished.
        foreach (var disconnect in _onPlayerDisconnect)
            disconnect(session);
    }
}
