/*
 * When an entity with FreezeContactsComponent is map-initialized, each player whose attached
 * entity is on the same map and within a condition's Radius of it gets progress on that
 * condition's achievement. Conditions are checked separately, so one field can advance several
 * achievements for the same player.
 */
using Content.Shared._Velrivo.Wizard.TimeStop;
using Content.Shared.Wieldable.Components;
using Robust.Server.GameObjects;
using Robust.Server.Player;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class ChronofieldConditionSystem : AchievementConditionSystem<ChronofieldCondition>
{
    [Dependency] private readonly IPlayerManager _player = default!;
    [Dependency] private readonly TransformSystem _transform = default!;

    public override void Initialize()
    {
        base.Initialize();

        SubscribeLocalEvent<FreezeContactsComponent, MapInitEvent>(OnMapInit);
    }

    private void OnMapInit(Entity<FreezeContactsComponent> ent, ref MapInitEvent args)
    {
        var center = _transform.GetMapCoordinates(ent);

        foreach (var (achievement, condition) in Entries)
        {
            foreach (var session in _player.Sessions)
            {
                if (session.AttachedEntity is not { } uid)
                    continue;

                var playerPos = _transform.GetMapCoordinates(uid);
                // Positions on different maps can't be compared, so the map check has to come
                // before the distance check.
                if (playerPos.MapId != center.MapId)
                    continue;

                // Euclidean distance with an inclusive bound: with Radius 5, a player offset by
                // (3, 4) has length exactly 5 and still counts.
                if ((playerPos.Position - center.Position).Length() > condition.Radius)
                    continue;

                Achievements.AddProgress(uid, achievement);
            }
        }
    }
}
