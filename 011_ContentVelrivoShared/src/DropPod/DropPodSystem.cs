/*
 * Spawns drop pods that land after a delay and release their cargo where they stand. A pod can
 * carry prototype IDs, an entity table and real entities held in its container, and a handheld
 * launcher passes its containers' entities to Launch. Each pod gets its landing time at map init.
 * Update lands every pod whose time has passed by spawning the prototypes and table results,
 * emptying the container, then deleting the pod. Spawning, moving and landing run only on the
 * server.
 */
using System.Linq;
using Content.Shared.EntityTable;
using Content.Shared.Interaction.Events;
using Robust.Shared.Analyzers;
using Robust.Shared.Containers;
using Robust.Shared.Map;
using Robust.Shared.Network;
using Robust.Shared.Prototypes;
using Robust.Shared.Timing;

namespace Content.Velrivo.Shared.DropPod;

public sealed partial class DropPodSystem : EntitySystem
{
    [Dependency] private readonly IGameTiming _timing = default!;
    [Dependency] private readonly INetManager _net = default!;
    [Dependency] private readonly SharedContainerSystem _container = default!;
    [Dependency] private readonly SharedTransformSystem _xform = default!;
    [Dependency] private readonly EntityTableSystem _entityTable = default!;

    public static readonly EntProtoId DefaultPod = "DropPod";

    [SubscribeLocalEvent]
    private void OnMapInit(Entity<DropPodComponent> ent, ref MapInitEvent args)
    {
        // Landing time counts from map init: a 5 second LandDelay at CurTime 100s gives LandTime
        // 105s.
        ent.Comp.LandTime = _timing.CurTime + ent.Comp.LandDelay;
    }

    [SubscribeLocalEvent]
    private void OnLauncherUse(Entity<DropPodLauncherComponent> ent, ref UseInHandEvent args)
    {
        if (args.Handled)
            return;

        // Handled is set before the client check, so the event is consumed on both sides while
        // only the server acts.
        args.Handled = true;

        if (_net.IsClient)
            return;

        var entities = new List<EntityUid>();
        foreach (var container in ent.Comp.Containers)
        {
            // Container names the launcher lacks are skipped, and the rest are still gathered.
            if (!_container.TryGetContainer(ent.Owner, container, out var c))
                continue;

            entities.AddRange(c.ContainedEntities);
        }

        Launch(_xform.GetMoverCoordinates(args.User), existing: entities, pod: ent.Comp.Pod);
        // The launcher is deleted after Launch, so the gathered entities have already left it and
        // are not deleted with it.
        QueueDel(ent);
    }

    public EntityUid? Launch(
        EntityCoordinates coordinates,
        IEnumerable<EntProtoId>? contents = null,
        IEnumerable<EntityUid>? existing = null,
        EntProtoId? pod = null)
    {
        if (_net.IsClient)
            return null;

        var uid = SpawnAtPosition(pod ?? DefaultPod, coordinates);

        var drop = EnsureComp<DropPodComponent>(uid);

        if (contents != null)
            drop.Contents.AddRange(contents);

        if (existing == null)
            return uid;

        // The pod container is made only when existing entities are given, even if that sequence
        // is empty.
        var cont = _container.EnsureContainer<Container>(uid, DropPodComponent.ContainerId);

        // The sequence is copied first, because moving entities out of containers can change a
        // live sequence while it is being read.
        foreach (var ent in existing.ToList())
        {
            _container.TryRemoveFromContainer(ent, force: true);

            if (Transform(ent).Anchored)
                _xform.Unanchor(ent);

            _container.Insert(ent, cont);
        }

        return uid;
    }

    public override void Update(float frameTime)
    {
        if (_net.IsClient)
            return;

        var now = _timing.CurTime;
        // Due pods are gathered before any land, since landing spawns entities and must not happen
        // while the query is being enumerated.
        var toLand = new List<(EntityUid, DropPodComponent, EntityCoordinates)>();

        var query = EntityQueryEnumerator<DropPodComponent, TransformComponent>();
        while (query.MoveNext(out var uid, out var pod, out var xform))
        {
            if (now >= pod.LandTime)
                toLand.Add((uid, pod, xform.Coordinates));
        }

        foreach (var (uid, pod, coords) in toLand)
        {
            Land(uid, pod, coords);
        }
    }

    private void Land(EntityUid uid, DropPodComponent pod, EntityCoordinates coords)
    {
        foreach (var content in pod.Contents)
        {
            SpawnAtPosition(content, coords);
        }

        if (pod.Table != null)
        {
            foreach (var spawn in _entityTable.GetSpawns(pod.Table))
            {
                SpawnAtPosition(spawn, coords);
            }
        }

        if (_container.TryGetContainer(uid, DropPodComponent.ContainerId, out var container))
        {
            _container.EmptyContainer(container, force: true, destination: coords);
        }

        QueueDel(uid);
    }
}
