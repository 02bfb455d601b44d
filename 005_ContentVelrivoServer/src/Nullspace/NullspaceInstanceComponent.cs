/*
 * Holds the per-instance nullspace state, and only NullspaceSystem may access it because of the
 * Access attribute. It tracks the players inside, the clown's timing fields and the loaded maze
 * chunks. It also keeps queues of spawns and unloads waiting to be processed.
 */
using System.Numerics;
using Content.Velrivo.Shared.Nullspace;
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.Maths;
using Robust.Shared.Serialization.TypeSerializers.Implementations;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Server.Nullspace;

[RegisterComponent, Access(typeof(NullspaceSystem))]
public sealed partial class NullspaceInstanceComponent : Component
{
    [ViewVariables] public readonly HashSet<EntityUid> Players = [];

    [ViewVariables] public EntityUid? Clown;
    [ViewVariables] public float ClownSpawnAt;
    [ViewVariables] public TimeSpan? ClownResumeAt;
    public Vector2 ClownCheckPosition;
    public TimeSpan ClownCheckAt;
    /// <summary>
    /// The current generation counter for chunks. It is stamped into new NullspaceChunk and
    /// NullspacePendingSpawn values so they can be compared later.
    /// </summary>
    public int ChunkGeneration;

    public readonly HashSet<Vector2i> Anchors = [];
    public readonly Dictionary<Vector2i, NullspaceChunk> Chunks = [];
    public readonly Queue<NullspacePendingSpawn> PendingSpawns = new();
    public readonly Queue<NullspaceUnload> PendingUnloads = new();
    public readonly HashSet<Vector2i> DisturbedLights = [];
    public TimeSpan SilenceCheckAt;
    public TimeSpan NextShiftAt;
}

/// <summary>
/// Generation is fixed when the chunk is constructed. Entities is the mutable list of entities that
/// belong to this chunk.
/// </summary>
public sealed class NullspaceChunk(int generation)
{
    public readonly int Generation = generation;
    public readonly List<EntityUid> Entities = [];
}

/// <summary>
/// Records a cell to spawn in, together with the chunk and the generation it was queued under.
/// </summary>
public readonly record struct NullspacePendingSpawn(Vector2i Chunk, int Generation, Vector2i Cell);

/// <summary>
/// Stores the given entity list by reference rather than copying it. Any changes made through the
/// original list are therefore visible here.
/// </summary>
public sealed class NullspaceUnload(Vector2i chunk, List<EntityUid> entities)
{
    public readonly Vector2i Chunk = chunk;
    public readonly List<EntityUid> Entities = entities;
}
