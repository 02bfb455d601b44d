// Stand-in for the base game's NPCs: Content.Server.NPC (blackboards, HTN plans run as operator lists, steering along routes over a grid's tiles).
using System.Diagnostics.CodeAnalysis;
using System.Numerics;
using System.Threading;
using System.Threading.Tasks;
using Content.Server.NPC.HTN;
using Content.Server.NPC.HTN.PrimitiveTasks;
using Content.Shared.Doors.Components;
using Content.Shared.Movement.Systems;
using Robust.Shared.Map;
using Robust.Shared.Map.Components;
using Robust.Shared.Physics;
using Robust.Shared.Physics.Components;

namespace Content.Server.NPC
{
    /// <summary>What an NPC knows, by key.</summary>
    public sealed class NPCBlackboard
    {
        public const string Owner = "Owner";
        public const string VisionRadius = "VisionRadius";

        private readonly Dictionary<string, object> _values = new();

        public T GetValue<T>(string key) => (T) _values[key];

        public T? GetValueOrDefault<T>(string key, IEntityManager entManager)
            => TryGetValue<T>(key, out var value, entManager) ? value : default;

        public bool TryGetValue<T>(string key, [NotNullWhen(true)] out T? value, IEntityManager entManager)
        {
            if (_values.TryGetValue(key, out var obj) && obj is T typed)
            {
                value = typed;
                return true;
            }

            value = default;
            return false;
        }

        public void SetValue(string key, object value) => _values[key] = value;

        public bool Remove<T>(string key) => _values.Remove(key);

        public bool ContainsKey(string key) => _values.ContainsKey(key);

        public string GetVisionRadiusKey(IEntityManager entManager) => VisionRadius;
    }

}

namespace Content.Server.NPC.Components
{
    /// <summary>Where an NPC is steering to, and how it goes.</summary>
    [RegisterComponent]
    public sealed partial class NPCSteeringComponent : Component
    {
        public EntityCoordinates Coordinates;
        public float Range;
        public SteeringStatus Status = SteeringStatus.Moving;

        /// <summary>The breadcrumbs of the route ahead, one a grid tile; walking straight off a grid, there are none.</summary>
        public readonly Queue<Pathfinding.PathPoly> CurrentPath = new();
    }

    public enum SteeringStatus : byte
    {
        /// <summary>The destination cannot be reached: another map, or no floor there.</summary>
        NoPath,
        Moving,
        InRange,
    }
}

namespace Content.Server.NPC.Systems
{
    using Content.Server.NPC.Components;

    /// <summary>Sets blackboard values from outside the plan; an NPC is awake from map init.</summary>
    public sealed class NPCSystem : EntitySystem
    {
        public override void Initialize()
        {
            base.Initialize();
            SubscribeLocalEvent<HTNComponent, MapInitEvent>((uid, _, _) => WakeNPC(uid));
        }

        public void WakeNPC(EntityUid uid, HTNComponent? component = null)
        {
            if (Resolve(uid, ref component, false))
                EnsureComp<Content.Shared.NPC.ActiveNPCComponent>(uid);
        }

        public void SetBlackboard(EntityUid uid, string key, object value, HTNComponent? component = null)
        {
            if (Resolve(uid, ref component, false))
                component.Blackboard.SetValue(key, value);
        }
    }

    /// <summary>
    /// Moves registered NPCs at their base walk speed until within range: on a grid along a route over its tiles,
    /// breadcrumb by breadcrumb, off a grid straight at their target.
    /// </summary>
    public sealed class NPCSteeringSystem : EntitySystem
    {
        /// <summary>How many tiles a route search reaches before it gives up.</summary>
        private const int MaxSearch = 8192;

        private static readonly Vector2i[] Directions = [new(1, 0), new(0, 1), new(-1, 0), new(0, -1)];

        [Dependency] private readonly SharedMapSystem _map = default!;
        [Dependency] private readonly SharedTransformSystem _transform = default!;

        public NPCSteeringComponent Register(EntityUid uid, EntityCoordinates coordinates, NPCSteeringComponent? component = null)
        {
            var steering = component ?? EnsureComp<NPCSteeringComponent>(uid);
            steering.Coordinates = coordinates;
            steering.Status = SteeringStatus.Moving;
            return steering;
        }

        public void Unregister(EntityUid uid, NPCSteeringComponent? component = null)
        {
            if (TryComp(uid, out PhysicsComponent? body))
                body.LinearVelocity = Vector2.Zero;
            RemComp<NPCSteeringComponent>(uid);
        }

        public override void Update(float frameTime)
        {
            var query = EntityQueryEnumerator<NPCSteeringComponent, PhysicsComponent>();
            while (query.MoveNext(out var uid, out var steering, out var body))
            {
                if (!Exists(steering.Coordinates.EntityId))
                {
                    body.LinearVelocity = Vector2.Zero;
                    continue;
                }

                var destination = _transform.ToMapCoordinates(steering.Coordinates);
                var xform = Transform(uid);
                var from = _transform.GetMapCoordinates(uid);
                var offset = destination.Position - from.Position;
                var arrived = offset.Length() <= MathF.Max(steering.Range, 0.05f);
                var target = (Vector2?) destination.Position;
                if (destination.MapId == xform.MapID && !arrived && TryComp(xform.GridUid, out MapGridComponent? grid))
                    target = NextStep(steering, (xform.GridUid.Value, grid), from, destination);
                if (destination.MapId != xform.MapID || target == null)
                {
                    steering.Status = SteeringStatus.NoPath;
                    body.LinearVelocity = Vector2.Zero;
                    continue;
                }

                offset = target.Value - from.Position;
                var speed = CompOrNull<MovementSpeedModifierComponent>(uid)?.BaseWalkSpeed ?? 0f;
                steering.Status = arrived ? SteeringStatus.InRange : SteeringStatus.Moving;
                body.LinearVelocity = arrived || speed <= 0f
                    ? Vector2.Zero
                    : Vector2.Normalize(offset) * MathF.Min(speed, offset.Length() / frameTime);
            }
        }

        /// <summary>
        /// Where to steer on the grid: the centre of the route's next breadcrumb (those reached are dropped), or the
        /// destination itself on its own tile. The route is planned again when it is used up, ends on another tile
        /// than the destination's, or no longer starts beside the NPC; null when there is none.
        /// </summary>
        private Vector2? NextStep(NPCSteeringComponent steering, Entity<MapGridComponent> grid, MapCoordinates from, MapCoordinates destination)
        {
            var start = _map.TileIndicesFor(grid, grid.Comp, from);
            var goal = _map.TileIndicesFor(grid, grid.Comp, destination);
            var path = steering.CurrentPath;
            if (start == goal)
            {
                path.Clear();
                return destination.Position;
            }

            Vector2 Centre(Pathfinding.PathPoly poly) => _map.GridTileToWorldPos(grid, grid.Comp, TileOf(poly));
            while (path.TryPeek(out var reached) && (Centre(reached) - from.Position).Length() < 0.05f)
                path.Dequeue();
            if (!path.TryPeek(out var next) || TileOf(path.Last()) != goal || Math.Abs(TileOf(next).X - start.X) + Math.Abs(TileOf(next).Y - start.Y) > 1)
            {
                path.Clear();
                if (!FindRoute(grid, start, goal, path))
                    return null;
            }

            return Centre(path.Peek());
        }

        private static Vector2i TileOf(Pathfinding.PathPoly poly) => new((int) MathF.Floor(poly.Box.BottomLeft.X), (int) MathF.Floor(poly.Box.BottomLeft.Y));

        /// <summary>
        /// A shortest route from the start tile to the goal over tiles with floor and no static, colliding body (a
        /// door's tile is passable, its breadcrumb flagged <see cref="Pathfinding.PathfindingBreadcrumbFlag.Door"/>;
        /// the goal's own bodies don't count), searched breadth first over at most <see cref="MaxSearch"/> tiles.
        /// </summary>
        private bool FindRoute(Entity<MapGridComponent> grid, Vector2i start, Vector2i goal, Queue<Pathfinding.PathPoly> path)
        {
            var blocked = new HashSet<Vector2i>();
            var doors = new HashSet<Vector2i>();
            var bodies = EntityQueryEnumerator<PhysicsComponent, TransformComponent>();
            while (bodies.MoveNext(out var uid, out var body, out var xform))
            {
                if (body.BodyType == BodyType.Static && body.CanCollide && xform.GridUid == grid.Owner && uid != grid.Owner)
                    (HasComp<DoorComponent>(uid) ? doors : blocked).Add(_map.TileIndicesFor(grid, grid.Comp, _transform.GetMapCoordinates(uid)));
            }

            var cameFrom = new Dictionary<Vector2i, Vector2i> { [start] = start };
            var frontier = new Queue<Vector2i>([start]);
            while (frontier.TryDequeue(out var tile) && tile != goal)
            {
                foreach (var dir in Directions)
                {
                    var next = tile + dir;
                    if (cameFrom.Count < MaxSearch && !cameFrom.ContainsKey(next) && grid.Comp.Tiles.TryGetValue(next, out var floor)
                        && !floor.IsEmpty && (next == goal || !blocked.Contains(next)))
                    {
                        cameFrom[next] = tile;
                        frontier.Enqueue(next);
                    }
                }
            }

            if (!cameFrom.ContainsKey(goal))
                return false;
            var route = new List<Vector2i>();
            for (var tile = goal; tile != start; tile = cameFrom[tile])
                route.Add(tile);
            route.Reverse();
            foreach (var tile in route)
            {
                var flags = doors.Contains(tile) ? Pathfinding.PathfindingBreadcrumbFlag.Door : Pathfinding.PathfindingBreadcrumbFlag.None;
                path.Enqueue(new Pathfinding.PathPoly(grid, new Box2(tile, tile + new Vector2i(1, 1)), new Pathfinding.PathfindingData(flags)));
            }

            return true;
        }
    }
}

namespace Content.Server.NPC.HTN
{
    public enum HTNOperatorStatus : byte
    {
        Continuing,
        Failed,
        Finished,
    }

    /// <summary>When an operator with a conditional shutdown is shut down: after its own task or after the whole plan.</summary>
    public enum HTNPlanState : byte
    {
        TaskFinished,
        PlanFinished,
    }

    /// <summary>
    /// An NPC run by a plan: its <see cref="Tasks"/> are planned in order (each one's Plan effects go on the
    /// blackboard), then run one after another (Startup, Update until done, Shutdown); a failure or the end of
    /// the plan starts a new plan.
    /// </summary>
    [RegisterComponent]
    public sealed partial class HTNComponent : Component
    {
        [DataField]
        public List<HTNOperator> Tasks = new();

        [ViewVariables]
        public NPCBlackboard Blackboard = new();

        /// <summary>Numbers the plan reads, such as its vision radius and melee range, put on the blackboard at startup.</summary>
        [DataField("blackboard")]
        public Dictionary<string, float> Values = new();

        [DataField]
        public bool Enabled = true;

        /// <summary>The index of the running task; null while there is no plan.</summary>
        [ViewVariables]
        public int? CurrentTask;

        /// <summary>Operators started in this plan that shut down when the plan does.</summary>
        public readonly List<IHtnConditionalShutdown> PlanShutdowns = new();

        public bool OperatorsReady;
    }

    /// <summary>Raised on the NPC when its plan raises an event (see <see cref="PrimitiveTasks.Operators.RaiseEventOperator"/>).</summary>
    [ByRefEvent]
    public record struct HTNRaisedEvent(EntityUid Owner, EntityUid? Target, EntityEventArgs Args);

    public sealed class HTNSystem : EntitySystem
    {
        [Dependency] private readonly IEntitySystemManager _systems = default!;

        public override void Initialize()
        {
            base.Initialize();
            SubscribeLocalEvent<HTNComponent, ComponentStartup>(OnStartup);
            SubscribeLocalEvent<HTNComponent, ComponentShutdown>(OnShutdown);
        }

        private void OnStartup(EntityUid uid, HTNComponent component, ComponentStartup args)
        {
            component.Blackboard.SetValue(NPCBlackboard.Owner, uid);
            foreach (var (key, value) in component.Values)
                component.Blackboard.SetValue(key, value);
            foreach (var task in component.Tasks)
            {
                IoCManager.InjectDependencies(task);
                task.Initialize(_systems);
            }

            component.OperatorsReady = true;
        }

        private void OnShutdown(EntityUid uid, HTNComponent component, ComponentShutdown args) => EndPlan(component);

        /// <summary>Disabling drops the running plan; enabling makes the next update plan afresh.</summary>
        public void SetHTNEnabled(Entity<HTNComponent> ent, bool enabled, float planCooldown = 0f)
        {
            ent.Comp.Enabled = enabled;
            EndPlan(ent.Comp);
        }

        public override void Update(float frameTime)
        {
            var query = EntityQueryEnumerator<HTNComponent>();
            while (query.MoveNext(out _, out var htn))
            {
                if (!htn.Enabled || !htn.OperatorsReady || htn.Tasks.Count == 0)
                    continue;

                if (htn.CurrentTask == null && !Plan(htn))
                    continue;

                var index = htn.CurrentTask!.Value;
                var task = htn.Tasks[index];
                var status = task.Update(htn.Blackboard, frameTime);
                if (status == HTNOperatorStatus.Continuing)
                    continue;

                ShutdownTask(htn, task, status);
                if (status == HTNOperatorStatus.Failed || index + 1 >= htn.Tasks.Count)
                {
                    EndPlan(htn);
                    continue;
                }

                htn.CurrentTask = index + 1;
                StartTask(htn, htn.Tasks[index + 1]);
            }
        }

        private bool Plan(HTNComponent htn)
        {
            foreach (var task in htn.Tasks)
            {
                var (valid, effects) = task.Plan(htn.Blackboard, CancellationToken.None).GetAwaiter().GetResult();
                if (!valid)
                    return false;
                foreach (var (key, value) in effects ?? [])
                    htn.Blackboard.SetValue(key, value);
            }

            htn.CurrentTask = 0;
            StartTask(htn, htn.Tasks[0]);
            return true;
        }

        private static void StartTask(HTNComponent htn, HTNOperator task)
        {
            task.Startup(htn.Blackboard);
            if (task is IHtnConditionalShutdown { ShutdownState: HTNPlanState.PlanFinished } conditional)
                htn.PlanShutdowns.Add(conditional);
        }

        private static void ShutdownTask(HTNComponent htn, HTNOperator task, HTNOperatorStatus status)
        {
            if (task is IHtnConditionalShutdown { ShutdownState: HTNPlanState.TaskFinished } conditional)
                conditional.ConditionalShutdown(htn.Blackboard);
            task.TaskShutdown(htn.Blackboard, status);
        }

        private static void EndPlan(HTNComponent htn)
        {
            if (htn.CurrentTask is { } index && index < htn.Tasks.Count)
                ShutdownTask(htn, htn.Tasks[index], HTNOperatorStatus.Failed);
            foreach (var conditional in htn.PlanShutdowns)
                conditional.ConditionalShutdown(htn.Blackboard);
            htn.PlanShutdowns.Clear();
            htn.CurrentTask = null;
        }
    }
}

namespace Content.Server.NPC.HTN.PrimitiveTasks
{
    /// <summary>One step of an NPC's plan, read from YAML with <c>!type:</c>.</summary>
    [ImplicitDataDefinitionForInheritors]
    public abstract partial class HTNOperator
    {
        public virtual void Initialize(IEntitySystemManager sysManager) { }

        /// <summary>Whether the step can run now, and what it puts on the blackboard if it does.</summary>
        public virtual Task<(bool Valid, Dictionary<string, object>? Effects)> Plan(NPCBlackboard blackboard, CancellationToken cancelToken)
            => Task.FromResult<(bool, Dictionary<string, object>?)>((true, null));

        public virtual void Startup(NPCBlackboard blackboard) { }

        public virtual HTNOperatorStatus Update(NPCBlackboard blackboard, float frameTime) => HTNOperatorStatus.Finished;

        public virtual void TaskShutdown(NPCBlackboard blackboard, HTNOperatorStatus status) { }
    }

    /// <summary>An operator that undoes its startup when its task or its whole plan ends.</summary>
    public interface IHtnConditionalShutdown
    {
        HTNPlanState ShutdownState { get; }

        void ConditionalShutdown(NPCBlackboard blackboard);
    }
}

namespace Content.Server.NPC.HTN.PrimitiveTasks.Operators
{
    /// <summary>Raises <see cref="HTNRaisedEvent"/> on the NPC with its <see cref="Args"/> and the entity under <see cref="TargetKey"/>.</summary>
    public sealed partial class RaiseEventOperator : HTNOperator
    {
        [Dependency] private readonly IEntityManager _entManager = default!;

        [DataField(required: true)]
        public EntityEventArgs Args = default!;

        [DataField]
        public string? TargetKey;

        public override HTNOperatorStatus Update(NPCBlackboard blackboard, float frameTime)
        {
            var owner = blackboard.GetValue<EntityUid>(NPCBlackboard.Owner);
            EntityUid? target = TargetKey != null && blackboard.TryGetValue<EntityUid>(TargetKey, out var t, _entManager) ? t : null;
            var ev = new HTNRaisedEvent(owner, target, Args);
            _entManager.RaiseLocalEvent(owner, ref ev);
            return HTNOperatorStatus.Finished;
        }
    }
}

namespace Content.Server.NPC.HTN.PrimitiveTasks.Operators.Specific
{
    internal static class NamespaceMarker;
}

namespace Content.Server.NPC.Pathfinding
{
    [Flags]
    public enum PathfindingBreadcrumbFlag : ushort
    {
        None = 0,
        Door = 1 << 0,
        Access = 1 << 1,
    }

    public readonly record struct PathfindingData(PathfindingBreadcrumbFlag Flags);

    /// <summary>One step of a route: an area of a grid.</summary>
    public sealed class PathPoly(EntityUid graphUid, Box2 box, PathfindingData data)
    {
        public readonly EntityUid GraphUid = graphUid;
        public readonly Box2 Box = box;
        public readonly PathfindingData Data = data;
    }
}
