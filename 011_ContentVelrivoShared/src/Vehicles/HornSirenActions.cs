using Robust.Shared.GameStates;
using Robust.Shared.Serialization;
using Content.Shared.Actions;

namespace Content.Velrivo.Shared.Vehicles;

public sealed partial class HornActionEvent : InstantActionEvent
{
    // Event for horn honking action
}

public sealed partial class SirenActionEvent : InstantActionEvent
{
    // Event for siren toggle action
}
