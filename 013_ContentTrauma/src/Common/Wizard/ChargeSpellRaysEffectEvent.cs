using Robust.Shared.Serialization;

namespace Content.Trauma.Common.Wizard;

/// <summary>
///     Event sent to client to show spell effects
/// </summary>
[Serializable, NetSerializable]
public sealed class ChargeSpellRaysEffectEvent(NetEntity uid) : EntityEventArgs
{
    /// <summary>
    /// NetEntity rather than EntityUid, because entity ids differ between server and client.
    /// </summary>
    public NetEntity Uid = uid;
}
