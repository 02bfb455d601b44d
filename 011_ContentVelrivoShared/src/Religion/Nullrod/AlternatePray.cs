/*
 * Declares nullrod event types: an unholy-damage event that handlers can answer, an alternate-pray
 * event carrying its user, and a do-after event marked for network serialization.
 */
using Content.Shared.DoAfter;
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Religion.Nullrod;

[ByRefEvent]
public sealed class DamageUnholyEvent : EntityEventArgs
{
    public readonly EntityUid Target;
    /// <summary>
    /// Starts false and stays so unless a handler of the raised event sets it.
    /// </summary>
    public bool ShouldTakeHoly;
    public EntityUid? Origin;

    public DamageUnholyEvent(EntityUid target, EntityUid? origin = null)
    {
        Target = target;
        Origin = origin;
    }
}

[ByRefEvent]
public record struct AlternatePrayEvent(EntityUid User);

[Serializable, NetSerializable]
public sealed partial class AlternatePrayDoAfterEvent : SimpleDoAfterEvent { }
