// Stand-in for the base game's EMP: Content.Shared.Emp. A pulse asks each entity in range whether it is shielded.
using Robust.Shared.Map;

namespace Content.Shared.Emp;

/// <summary>Raised on an entity an EMP reaches; cancelled when it is shielded.</summary>
[ByRefEvent]
public record struct EmpAttemptEvent
{
    public bool Cancelled;
}

/// <summary>Marks an entity disabled by an EMP until <see cref="DisabledUntil"/>.</summary>
[RegisterComponent]
public sealed partial class EmpDisabledComponent : Component
{
    [ViewVariables]
    public TimeSpan DisabledUntil;
}

public class SharedEmpSystem : EntitySystem
{
    [Dependency] private readonly EntityLookupSystem _lookup = default!;
    [Dependency] private readonly SharedTransformSystem _transform = default!;
    [Dependency] private readonly Robust.Shared.Timing.IGameTiming _timing = default!;

    /// <summary>Disables every unshielded entity within range for the duration.</summary>
    public void EmpPulse(EntityCoordinates coordinates, float range, float energyConsumption, TimeSpan duration, EntityUid? user = null)
    {
        foreach (var uid in _lookup.GetEntitiesInRange(_transform.ToMapCoordinates(coordinates), range))
        {
            var attempt = new EmpAttemptEvent();
            RaiseLocalEvent(uid, ref attempt);
            if (!attempt.Cancelled)
                EnsureComp<EmpDisabledComponent>(uid).DisabledUntil = _timing.CurTime + duration;
        }
    }
}
