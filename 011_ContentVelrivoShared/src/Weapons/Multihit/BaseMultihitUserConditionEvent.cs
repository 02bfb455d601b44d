/*
 * Abstract networked base for multihit user-condition events; inheritors are implicitly data
 * definitions and inherit a Handled flag.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Weapons.Multihit;

[ImplicitDataDefinitionForInheritors]
[Serializable, NetSerializable]
public abstract partial class BaseMultihitUserConditionEvent : HandledEntityEventArgs
{
    /// <summary>
    /// Stays EntityUid.Invalid unless assigned.
    /// </summary>
    public EntityUid User = EntityUid.Invalid;
}
