using Content.Shared.Actions;
using Content.Shared.DoAfter;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.Wraith.Events;

public sealed partial class AbsorbCorpseEvent : EntityTargetActionEvent;

[Serializable, NetSerializable]
public sealed partial class AbsorbCorpseDoAfter : SimpleDoAfterEvent;
