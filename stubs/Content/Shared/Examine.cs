// Stand-in for the base game's examining: Content.Shared.Examine. The text is kept as markup lines; sight is blocked by occluders' tiles.
using System.Numerics;
using Robust.Shared.Map;

namespace Content.Shared.Examine;

/// <summary>Raised on an entity being examined; handlers add lines.</summary>
public sealed class ExaminedEvent(EntityUid examined, EntityUid examiner, bool isInDetailsRange) : EntityEventArgs
{
    public EntityUid Examined { get; } = examined;
    public EntityUid Examiner { get; } = examiner;
    public bool IsInDetailsRange { get; } = isInDetailsRange;
    public readonly List<string> Markup = new();

    public readonly List<string> Groups = new();

    public void PushMarkup(string markup, int priority = 0) => Markup.Add(markup);

    public void PushMessage(Robust.Shared.Utility.FormattedMessage message, int priority = 0) => Markup.Add(message.ToMarkup());

    /// <summary>Starts a group of lines under the name; its lines follow in <see cref="Markup"/>.</summary>
    public IDisposable PushGroup(string groupName, int priority = 0)
    {
        Groups.Add(groupName);
        return new GroupScope();
    }

    private sealed class GroupScope : IDisposable
    {
        public void Dispose() { }
    }
}

/// <summary>Sight: in range on the same map with no occluder's tile between the two.</summary>
public class ExamineSystemShared : EntitySystem
{
    [Dependency] private readonly SharedTransformSystem _transform = default!;

    public bool InRangeUnOccluded(EntityUid origin, EntityUid other, float range, Func<EntityUid, bool>? predicate = null, bool ignoreInsideBlocker = true)
        => InRangeUnOccluded(_transform.GetMapCoordinates(origin), _transform.GetMapCoordinates(other), range, predicate);

    public bool InRangeUnOccluded(MapCoordinates origin, MapCoordinates other, float range, Func<EntityUid, bool>? predicate = null)
    {
        if (origin.MapId != other.MapId || origin.MapId == MapId.Nullspace || (other.Position - origin.Position).Length() > range)
            return false;

        var query = EntityQueryEnumerator<OccluderComponent, TransformComponent>();
        while (query.MoveNext(out var uid, out var occluder, out var xform))
        {
            if (!occluder.Enabled || xform.MapID != origin.MapId || predicate?.Invoke(uid) == true)
                continue;
            var center = _transform.GetWorldPosition(uid);
            if (Crosses(origin.Position - center, other.Position - center))
                return false;
        }

        return true;
    }

    /// <summary>Whether the segment crosses the occluder's tile (a unit square at the origin), not just an end inside it.</summary>
    private static bool Crosses(Vector2 a, Vector2 b)
    {
        const float half = 0.5f;
        if (Inside(a, half) || Inside(b, half))
            return false;
        float t0 = 0f, t1 = 1f;
        var d = b - a;
        for (var axis = 0; axis < 2; axis++)
        {
            var start = axis == 0 ? a.X : a.Y;
            var delta = axis == 0 ? d.X : d.Y;
            if (MathF.Abs(delta) < 1e-6f)
            {
                if (MathF.Abs(start) > half)
                    return false;
                continue;
            }

            var ta = (-half - start) / delta;
            var tb = (half - start) / delta;
            t0 = MathF.Max(t0, MathF.Min(ta, tb));
            t1 = MathF.Min(t1, MathF.Max(ta, tb));
            if (t0 > t1)
                return false;
        }

        return true;
    }

    private static bool Inside(Vector2 p, float half) => MathF.Abs(p.X) < half && MathF.Abs(p.Y) < half;
}
