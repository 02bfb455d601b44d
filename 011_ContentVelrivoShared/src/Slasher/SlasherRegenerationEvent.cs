using Content.Shared.Actions;
using Robust.Shared.GameObjects;

// ReSharper disable once CheckNamespace

namespace Content.Velrivo.Shared.Slasher;

[ByRefEvent]
public sealed partial class SlasherRegenerateEvent : InstantActionEvent { }

[ByRefEvent]
public sealed partial class SlasherMassacreEvent : InstantActionEvent { }

[ByRefEvent]
public sealed partial class SlasherPossessionEvent : EntityTargetActionEvent { }
