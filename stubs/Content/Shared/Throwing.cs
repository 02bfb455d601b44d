// Stand-in for the base game's throwing: Content.Shared.Throwing. A thrown entity flies at the throw's speed and lands once it has covered the throw's length.
using System.Numerics;
using Robust.Shared.Physics.Systems;
using Robust.Shared.Timing;

namespace Content.Shared.Throwing;

/// <summary>On an entity in flight: who threw it and when it lands.</summary>
[RegisterComponent]
public sealed partial class ThrownItemComponent : Component
{
    [ViewVariables]
    public EntityUid? Thrower;

    [ViewVariables]
    public TimeSpan LandTime;
}

/// <summary>Raised on a user that tries to throw an item.</summary>
public sealed class ThrowAttemptEvent(EntityUid uid, EntityUid itemUid) : CancellableEntityEventArgs
{
    public EntityUid Uid { get; } = uid;
    public EntityUid ItemUid { get; } = itemUid;
}

/// <summary>Raised on a thrown entity when it lands.</summary>
[ByRefEvent]
public record struct StopThrowEvent(EntityUid? User);

public sealed class ThrowingSystem : EntitySystem
{
    [Dependency] private readonly IGameTiming _timing = default!;
    [Dependency] private readonly SharedPhysicsSystem _physics = default!;

    /// <summary>Sends the entity along the direction at the speed; it lands after the direction's length.</summary>
    public void TryThrow(EntityUid uid, Vector2 direction, float baseThrowSpeed = 10f, EntityUid? user = null,
        float pushbackRatio = 0f, float? friction = null, bool compensateFriction = false, bool recoil = true)
    {
        if (direction == Vector2.Zero || baseThrowSpeed <= 0f)
            return;
        if (user != null)
        {
            var attempt = new ThrowAttemptEvent(user.Value, uid);
            RaiseLocalEvent(user.Value, attempt);
            if (attempt.Cancelled)
                return;
        }

        _physics.SetLinearVelocity(uid, Vector2.Normalize(direction) * baseThrowSpeed);
        var thrown = EnsureComp<ThrownItemComponent>(uid);
        thrown.Thrower = user;
        thrown.LandTime = _timing.CurTime + TimeSpan.FromSeconds(direction.Length() / baseThrowSpeed);
    }

    public override void Update(float frameTime)
    {
        var query = EntityQueryEnumerator<ThrownItemComponent>();
        var landed = new List<(EntityUid, EntityUid?)>();
        while (query.MoveNext(out var uid, out var thrown))
        {
            if (_timing.CurTime >= thrown.LandTime)
                landed.Add((uid, thrown.Thrower));
        }

        foreach (var (uid, thrower) in landed)
        {
            _physics.SetLinearVelocity(uid, Vector2.Zero);
            RemComp<ThrownItemComponent>(uid);
            var ev = new StopThrowEvent(thrower);
            RaiseLocalEvent(uid, ref ev);
        }
    }
}

/// <summary>Raised on a thrown item when it hits Target.</summary>
public sealed class ThrowDoHitEvent(EntityUid target, ThrownItemComponent component) : HandledEntityEventArgs
{
    public readonly EntityUid Target = target;
    public readonly ThrownItemComponent Component = component;
}
