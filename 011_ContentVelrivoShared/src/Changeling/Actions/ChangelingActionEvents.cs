using Content.Shared.Actions;

namespace Content.Velrivo.Shared.Changeling.Actions;

public sealed partial class ChangelingTransformCycleEvent : InstantActionEvent;

public sealed partial class ChangelingTransformEvent : InstantActionEvent;

public sealed partial class ChangelingRegenerateEvent : InstantActionEvent;

public sealed partial class ChangelingStasisEvent : InstantActionEvent;
