/*
 * Gives a chaos rate proportional to the number of players currently attached to a ghost that can
 * still return to its body. Each such player adds DeadChaosChange per second.
 */
using System.Linq;
using Content.Shared.Ghost;
using Robust.Server.Player;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Omu.Server.StationEvents.SecretDoublePlus.ChaosFactors;

public sealed partial class DeadPlayersFactor : ChaosFactor
{
    [Dependency] private readonly IEntityManager _entityManager = default!;
    [Dependency] private readonly IPlayerManager _playerManager = default!;

    [DataField]
    public float DeadChaosChange;

    protected override float CalculateChaos(ChaosContext context)
    {
        var numDead = 0;

        // Iterates over a copy of the session list.
        foreach (var player in _playerManager.Sessions.ToList())
        {
            if (player.AttachedEntity == null)
                continue;

            // Do not count ghost-roles or clown suicides
            if (_entityManager.TryGetComponent(player.AttachedEntity, out GhostComponent? ghost) && ghost.CanReturnToBody)
                numDead += 1;
        }

        // Example: 3 qualifying ghosts with DeadChaosChange -0.5 give a rate of -1.5.
        return numDead * DeadChaosChange;
    }
}
