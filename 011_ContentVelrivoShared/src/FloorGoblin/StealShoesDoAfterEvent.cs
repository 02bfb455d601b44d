using Content.Shared.DoAfter;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.FloorGoblin;

[Serializable, NetSerializable]
public sealed partial class StealShoesDoAfterEvent : SimpleDoAfterEvent
{
}
