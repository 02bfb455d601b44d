/*
 * When the rule starts, this drops a pod at one random station and has a spawned speaker announce
 * it over radio. Started picks the station and asks TryFindTarget for a job spawn point on that
 * station's grids. If none matches, it falls back to a random station tile. The pod is launched
 * with contents rolled from the component's entity table. SendCommanderMessage then spawns and
 * names the speaker at the same coordinates and sends one randomly chosen localized message.
 */
using Content.Velrivo.Shared.DropPod;
using Content.Server.Chat.Systems;
using Content.Server.Radio.EntitySystems;
using Content.Server.Spawners.Components;
using Content.Server.StationEvents.Components;
using Content.Server.StationEvents.Events;
using Content.Shared.Dataset;
using Content.Shared.EntityTable;
using Content.Shared.GameTicking.Components;
using Content.Shared.Random.Helpers;
using Content.Shared.Roles;
using Content.Shared.Station.Components;
using Robust.Shared.Map;
using Robust.Shared.Random;
using System.Linq;

namespace Content.Velrivo.Server.StationEvents.DropPod;

public sealed class DepartmentDropPodRuleSystem : StationEventSystem<DepartmentDropPodRuleComponent>
{
    [Dependency] private DropPodSystem _dropPod = default!;
    [Dependency] private EntityTableSystem _entityTable = default!;
    [Dependency] private RadioSystem _radio = default!;
    [Dependency] private MetaDataSystem _metaData = default!;

    protected override void Started(EntityUid uid, DepartmentDropPodRuleComponent component, GameRuleComponent gameRule, GameRuleStartedEvent args)
    {
        base.Started(uid, component, gameRule, args);

        // && binds tighter than ||, so the random-tile fallback runs only when TryFindTarget
        // fails; if the station lookup, the station data, or both searches fail, no pod is
        // launched and no message is sent.
        if (!TryGetRandomStation(out var station, null) ||
            !TryComp<StationDataComponent>(station, out var stationData) ||
            !TryFindTarget(component, stationData, out var coordinates) &&
            !TryFindRandomTileOnStation((station.Value, stationData), out _, out _, out coordinates))
        {
            return;
        }

        _dropPod.Launch(coordinates, _entityTable.GetSpawns(component.Contents), null);

        SendCommanderMessage(component, coordinates);
    }

    private bool TryFindTarget(DepartmentDropPodRuleComponent component, StationDataComponent station, out EntityCoordinates coordinates)
    {
        coordinates = EntityCoordinates.Invalid;

        // A non-empty TargetJobs list replaces the department's role list entirely; for example, a
        // department with three roles but a TargetJobs of one job matches only that job's spawn
        // points.
        var validJobs = component.TargetJobs.Count > 0
            ? component.TargetJobs.ToHashSet()
            : PrototypeManager.Index(component.Department).Roles.ToHashSet();
        var gridSet = new HashSet<EntityUid>([.. station.Grids]);
        var spawners = new List<EntityCoordinates>();

        var query = EntityQueryEnumerator<SpawnPointComponent, TransformComponent>();
        while (query.MoveNext(out var spawnPoint, out var transform))
        {
            if (spawnPoint.SpawnType != SpawnPointType.Job ||
                spawnPoint.Job is not { } jobId ||
                !validJobs.Contains(jobId))
            {
                continue;
            }

            // Spawn points on other stations' grids, or not on any grid, are skipped.
            if (transform.GridUid is not { } grid || !gridSet.Contains(grid))
            {
                continue;
            }

            spawners.Add(transform.Coordinates);
        }

        if (spawners.Count == 0)
        {
            return false;
        }

        coordinates = RobustRandom.Pick(spawners);
        return true;
    }

    private void SendCommanderMessage(DepartmentDropPodRuleComponent component, EntityCoordinates coordinates)
    {
        // With no messages configured, no speaker entity is spawned at all.
        if (component.Messages.Count == 0)
        {
            return;
        }

        // The speaker appears at the pod's target coordinates.
        var speaker = SpawnAtPosition(component.Speaker, coordinates);
        var firstName = Loc.GetString(RobustRandom.Pick(PrototypeManager.Index(component.FirstNames)));
        var lastName = Loc.GetString(RobustRandom.Pick(PrototypeManager.Index(component.LastNames)));

        _metaData.SetEntityName(speaker,
            Loc.GetString(component.SpeakerName,
                ("first", firstName),
                ("last", lastName)));

        var message = Loc.GetString(RobustRandom.Pick(component.Messages),
            ("problem", Loc.GetString(component.Problem)),
            ("supplies", Loc.GetString(component.Supplies)));

        // The speaker is passed as both the sender and the radio source.
        _radio.SendRadioMessage(speaker, message, component.Channel, speaker);
    }
}
