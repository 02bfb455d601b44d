using Content.Shared.Actions;

namespace Content.Velrivo.Shared.Shadowling;

/// <summary>
/// Fired when an action is performed.
/// </summary>
public sealed partial class BlindnessSmokeEvent : InstantActionEvent
{

}

public sealed partial class NullChargeEvent : InstantActionEvent
{

}

public sealed partial class SonicScreechEvent : InstantActionEvent
{

}

public sealed partial class BlackRecuperationEvent : EntityTargetActionEvent
{

}
