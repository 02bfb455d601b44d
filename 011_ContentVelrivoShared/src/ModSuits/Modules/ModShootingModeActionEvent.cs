using Content.Shared.Actions;

namespace Content.Velrivo.Shared.ModSuits.Modules;

/// <summary>
/// Action event for the shooting mode button.
/// </summary>
public sealed partial class ModShootingModeActionEvent : InstantActionEvent;
