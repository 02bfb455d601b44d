using Content.Shared.Actions;

namespace Content.Velrivo.Shared.MobCall;

public sealed partial class MobCallActionEvent : InstantActionEvent;
