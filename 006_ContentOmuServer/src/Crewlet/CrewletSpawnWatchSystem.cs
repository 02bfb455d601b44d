/*
 * Records which entities are created while an anomaly event on a disguised crewlet is being
 * handled. Each such event opens a watch for the current tick. While any watch is open in that
 * tick, every newly initialized entity is recorded in a shared list. A caller takes the list with
 * TakeSpawned, and each call closes one watch.
 */
using System.Collections.Generic;
using Content.Omu.Shared.Crewlet;
using Content.Server.Anomaly.Effects;
using Content.Shared.Anomaly.Components;
using Robust.Shared.GameObjects;
using Robust.Shared.Timing;

namespace Content.Omu.Server.Crewlet;

public sealed class CrewletSpawnWatchSystem : EntitySystem
{
    [Dependency]
    private readonly IGameTiming _timing = default!;

    private readonly List<EntityUid> _spawned = new();
    private int _watching;
    private GameTick _tick;

    public override void Initialize()
    {
        base.Initialize();
        // Ordering before EntityAnomalySystem opens the watch before that system reacts to the
        // same event, so entities it creates during that handling are recorded.
        SubscribeLocalEvent<CrewletDisguiseComponent, AnomalyPulseEvent>(Watch, before: [typeof(EntityAnomalySystem)]);
        SubscribeLocalEvent<CrewletDisguiseComponent, AnomalySupercriticalEvent>(Watch, before: [typeof(EntityAnomalySystem)]);
        SubscribeLocalEvent<CrewletDisguiseComponent, AnomalyShutdownEvent>(Watch, before: [typeof(EntityAnomalySystem)]);
        SubscribeLocalEvent<CrewletDisguiseComponent, AnomalyStabilityChangedEvent>(Watch, before: [typeof(EntityAnomalySystem)]);
        SubscribeLocalEvent<CrewletDisguiseComponent, AnomalySeverityChangedEvent>(Watch, before: [typeof(EntityAnomalySystem)]);

        // This hook sees every entity initialization, so it is removed again in Shutdown.
        EntityManager.EntityInitialized += OnEntityInitialized;
    }

    public override void Shutdown()
    {
        base.Shutdown();
        EntityManager.EntityInitialized -= OnEntityInitialized;
    }

    /// <summary>
    /// All watches share one list, so the first caller receives everything recorded so far.
    /// Example: two events in one tick set _watching to 2, and one call leaves 1, so recording
    /// continues. The counter never drops below zero.
    /// </summary>
    public void TakeSpawned(List<EntityUid> spawned)
    {
        spawned.AddRange(_spawned);
        _spawned.Clear();
        if (_watching > 0)
            _watching--;
    }

    private void Watch<T>(Entity<CrewletDisguiseComponent> ent, ref T args)
    {
        var tick = _timing.CurTick;
        // The first event of a new tick discards watches and entities left over from an earlier
        // tick that were never taken.
        if (tick != _tick)
        {
            _tick = tick;
            _watching = 0;
            _spawned.Clear();
        }

        _watching++;
    }

    private void OnEntityInitialized(Entity<MetaDataComponent> ent)
    {
        // The tick check ends recording at the next tick even if TakeSpawned was never called.
        if (_watching > 0 && _timing.CurTick == _tick)
            _spawned.Add(ent.Owner);
    }
}
