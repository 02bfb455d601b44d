using Robust.Shared.Serialization;

namespace Content.Velrivo.Common.Grab;

/// <summary>
/// How firmly one entity holds another, from none to the strongest hold.
/// </summary>
[Serializable, NetSerializable]
public enum GrabStage : byte
{
    No = 0,
    Soft,
}
