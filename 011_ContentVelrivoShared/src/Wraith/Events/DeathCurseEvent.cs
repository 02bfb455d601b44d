using Content.Shared.Actions;

namespace Content.Velrivo.Shared.Wraith.Events;

public sealed partial class DeathCurseEvent : EntityTargetActionEvent;
