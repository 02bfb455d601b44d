using Content.Shared.Actions;

namespace Content.Omu.Shared.MansusMob;

public sealed partial class MansusScreechEvent : InstantActionEvent;
