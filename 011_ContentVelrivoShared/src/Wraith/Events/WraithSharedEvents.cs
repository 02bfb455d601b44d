using Content.Shared.DoAfter;
using Content.Shared.Actions;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Wraith.Events;
public sealed partial class RevenantShockwaveEvent : InstantActionEvent;

public sealed partial class RevenantCrushEvent : EntityTargetActionEvent;

[Serializable, NetSerializable]
public sealed partial class RevenantCrushDoAfterEvent : SimpleDoAfterEvent;

public sealed partial class FlipLightsEvent : InstantActionEvent;
