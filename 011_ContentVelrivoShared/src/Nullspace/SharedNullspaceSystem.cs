/*
 * Shared nullspace behaviour: player entities have their movement cancelled and tile friction
 * zeroed. Helpers cache the map's maze, find the nullspace map, adjust sounds, and convert between
 * tile, cell, meter and coordinate values.
 */
using System;
using System.Numerics;
using Content.Velrivo.Maths.Spatial;
using Content.Shared.ActionBlocker;
using Content.Shared.Movement.Events;
using Content.Shared.Movement.Systems;
using Robust.Shared.Audio.Components;
using Robust.Shared.Audio.Systems;
using Robust.Shared.GameObjects;
using Robust.Shared.IoC;
using Robust.Shared.Map;
using Robust.Shared.Maths;
using Robust.Shared.Random;
using Robust.Shared.Timing;

namespace Content.Velrivo.Shared.Nullspace;

public abstract class SharedNullspaceSystem : EntitySystem
{
    [Dependency] private readonly ActionBlockerSystem _actionBlocker = default!;
    [Dependency] private readonly SharedAudioSystem _sharedAudio = default!;

    /// <summary>
    /// Refreshing on startup lets OnCanMove apply its cancel right away.
    /// </summary>
    [SubscribeLocalEvent]
    private void OnPlayerStartup(Entity<NullspacePlayerComponent> ent, ref ComponentStartup args) =>
        _actionBlocker.UpdateCanMove(ent);

    [SubscribeLocalEvent]
    private void OnCanMove(Entity<NullspacePlayerComponent> ent, ref UpdateCanMoveEvent args)
    {
        // Lifestages up to Running cover the component's active life, so movement stays cancelled
        // until shutdown begins.
        if (ent.Comp.LifeStage <= ComponentLifeStage.Running)
            args.Cancel();
    }

    [SubscribeLocalEvent]
    private void OnTileFriction(Entity<NullspacePlayerComponent> ent, ref TileFrictionEvent args) =>
        args.Modifier = 0f;
    public NullspaceMaze GetMaze(NullspaceMapComponent map)
    {
        // The seed is cast to uint, so -1 compares as 4294967295; a mismatch replaces the cached
        // maze.
        if (map.Maze == null || map.Maze.Seed != (uint)map.Seed)
            map.Maze = new NullspaceMaze((uint)map.Seed);

        // All chunk variants are reapplied, then the version is recorded so later calls skip the
        // loop.
        if (map.Maze.AppliedVariantVersion != map.VariantVersion)
        {
            foreach (var (chunk, variant) in map.ChunkVariants)
                map.Maze.SetVariant(chunk, variant);

            map.Maze.AppliedVariantVersion = map.VariantVersion;
        }

        return map.Maze;
    }

    public Boolean TryGetMap(EntityUid uid, out Entity<NullspaceMapComponent> map)
    {
        map = default;
        // This fails when the entity has no map or the map lacks the component, leaving map at
        // default.
        if (Transform(uid).MapUid is not { } mapUid ||
            !TryComp<NullspaceMapComponent>(mapUid, out var comp))
            return false;

        map = (mapUid, comp);
        return true;
    }

    public void ApplyReverb((EntityUid Entity, AudioComponent Component)? audio)
    {
        // Nothing happens for a null sound or when no Reverb auxiliary is registered.
        if (audio is not (var uid, var component) ||
            !_sharedAudio.Auxiliaries.TryGetValue(NullspaceAudio.Reverb, out var aux))
            return;

        _sharedAudio.SetAuxiliary(uid, component, aux);
    }

    public void Unoccluded((EntityUid Entity, AudioComponent Component)? audio)
    {
        if (audio is not (var uid, var component))
            return;

        component.Flags |= AudioFlags.NoOcclusion;
        Dirty(uid, component);
    }

    public Single GameTime(NullspaceMapComponent map, TimeSpan now) =>
        map.StartTime is { } startTime ? (Single) (now - startTime).TotalSeconds : 0f;

    /// <summary>
    /// Floor is used rather than a cast, so -0.3 gives cell -1, not 0.
    /// </summary>
    public static Vector2i CellOf(Vector2 tiles) =>
        new((Int32) Single.Floor(tiles.X), (Int32) Single.Floor(tiles.Y));

    /// <summary>
    /// Cell (2,3) gives (2.5,3.5) times Cell.
    /// </summary>
    public static Vector2 CellCenter(Vector2i cell) => new Vector2(cell.X + 0.5f, cell.Y + 0.5f) * NullspaceParams.Cell;

    /// <summary>
    /// Dividing by Cell reverses CellCenter's scaling.
    /// </summary>
    public static EntityCoordinates ToCoordinates(EntityUid map, Vector2 meters) =>
        new(map, meters / NullspaceParams.Cell);
}
