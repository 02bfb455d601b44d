using Content.Shared.DoAfter;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Vehicles.Clowncar;

[NetSerializable]
[Serializable]
public sealed partial class ClownCarEnterDriverSeatDoAfterEvent : SimpleDoAfterEvent;

[NetSerializable]
[Serializable]
public sealed partial class ClownCarDoAfterEvent : SimpleDoAfterEvent;
