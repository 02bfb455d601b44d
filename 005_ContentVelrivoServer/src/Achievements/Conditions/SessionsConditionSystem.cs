/*
 * Base for achievement condition systems that award progress to connected players. It adds the
 * player manager to the generic condition system.
 */
using Content.Velrivo.Shared.Achievements;
using Content.Shared.IdentityManagement;
using Content.Shared.Mind;
using Content.Shared.Roles;
using Robust.Server.Player;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Player;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Server.Achievements.Conditions;

public abstract partial class SessionsConditionSystem<T> : AchievementConditionSystem<T> where T : AchievementCondition
{
    [Dependency] protected IPlayerManager PlayerManager = default!;

    /// <summary>
    /// Adds one to every condition entry of each session's attached entity, skipping sessions with
    /// nothing attached.
    /// </summary>
    protected void ProgressAllPlayers()
    {
        foreach (var session in PlayerManager.Sessions)
        {
            if (session.AttachedEntity is {} uid)
                ProgressAll(uid, 1);
        }
    }
}
