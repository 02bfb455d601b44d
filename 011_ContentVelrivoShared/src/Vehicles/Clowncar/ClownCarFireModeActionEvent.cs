using Content.Shared.Actions;

namespace Content.Velrivo.Shared.Vehicles.Clowncar;

public sealed partial class ClowncarFireModeActionEvent : InstantActionEvent;
