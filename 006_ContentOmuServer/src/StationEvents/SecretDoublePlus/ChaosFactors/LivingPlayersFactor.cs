/*
 * Adds chaos in proportion to the number of connected players controlling a humanoid, non-ghost
 * body, scaled by the context's ramping value.
 */
using System.Linq;
using Content.Shared.Ghost;
using Content.Shared.Humanoid;
using Robust.Server.Player;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Omu.Server.StationEvents.SecretDoublePlus.ChaosFactors;

public sealed partial class LivingPlayersFactor : ChaosFactor
{
    [Dependency] private readonly IEntityManager _entityManager = default!;
    [Dependency] private readonly IPlayerManager _playerManager = default!;

    [DataField]
    public float LivingChaosChange = 0f;

    protected override float CalculateChaos(ChaosContext context)
    {
        var livingPlayers = 0;
        // Iterates over a copy of the session list.
        foreach (var player in _playerManager.Sessions.ToList())
        {
            if (player.AttachedEntity.HasValue &&
                _entityManager.HasComponent<HumanoidAppearanceComponent>(player.AttachedEntity) &&
                !_entityManager.HasComponent<GhostComponent>(player.AttachedEntity))
            {
                livingPlayers++;
            }
        }
        // For example, 30 counted players with LivingChaosChange 0.1 and Ramping 2 give 6; the
        // default of 0 yields no chaos.
        return livingPlayers * LivingChaosChange * context.Ramping;
    }
}
