/*
 * Holds per-map nullspace state: the seed, start time, variant version, a set of positions and a
 * per-position integer map are saved and auto-networked to clients, while the maze is only
 * inspectable and stays local.
 */
using System;
using System.Collections.Generic;
using Robust.Shared.Analyzers;
using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Maths;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.ViewVariables;
using Content.Velrivo.Maths.FixedPoint;

namespace Content.Velrivo.Shared.Nullspace
{
    [RegisterComponent]
    [NetworkedComponent]
    [AutoGenerateComponentState]
    public sealed partial class NullspaceMapComponent : Component
    {
        [DataField, AutoNetworkedField]
        public int Seed;

        [DataField, AutoNetworkedField]
        public TimeSpan? StartTime;

        [DataField, AutoNetworkedField]
        public int VariantVersion;

        /// <summary>
        /// Has neither DataField nor AutoNetworkedField, so it is not saved or sent to clients, and
        /// it is null until something assigns it.
        /// </summary>
        [ViewVariables]
        public NullspaceMaze Maze = default!;

        [DataField, AutoNetworkedField]
        public HashSet<Vector2i> DeadLights = new();

        [DataField, AutoNetworkedField]
        public Dictionary<Vector2i, int> ChunkVariants = new();
    }
}
