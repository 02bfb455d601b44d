using Content.Shared.Actions;

namespace Content.Velrivo.Shared.Wraith.Events;

public sealed partial class SummonRatDenEvent : WorldTargetActionEvent;

#region Rat

public sealed partial class RatBiteEvent : EntityTargetActionEvent;

public sealed partial class RatSlamEvent : InstantActionEvent;

#endregion

#region Wraith

public sealed partial class EatFilthEvent : EntityTargetActionEvent;

public sealed partial class CloakEvent : InstantActionEvent;

#endregion
