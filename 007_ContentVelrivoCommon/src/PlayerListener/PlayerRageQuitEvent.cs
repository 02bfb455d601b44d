using Robust.Shared.GameObjects;
using Robust.Shared.Network;

namespace Content.Velrivo.Common.PlayerListener;

/// <summary>
/// Raised when a player leaves the game soon after being downed or killed.
/// </summary>
public sealed class PlayerRageQuitEvent(NetUserId userId) : EntityEventArgs
{
    public readonly NetUserId UserId = userId;
}
