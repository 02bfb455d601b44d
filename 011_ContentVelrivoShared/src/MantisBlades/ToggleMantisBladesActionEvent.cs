using Content.Shared.Actions;

namespace Content.Velrivo.Shared.MantisBlades;

public sealed partial class ToggleMantisBladesActionEvent : InstantActionEvent;
