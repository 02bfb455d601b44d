using Content.Shared.Actions;

namespace Content.Velrivo.Shared.Devil.Actions;

public sealed partial class CreateContractEvent : InstantActionEvent;
