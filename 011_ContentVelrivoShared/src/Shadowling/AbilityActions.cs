using Content.Shared.Actions;

namespace Content.Velrivo.Shared.Shadowling;

public sealed partial class VeilEvent : InstantActionEvent;

public sealed partial class GlareEvent : EntityTargetActionEvent;

public sealed partial class EnthrallEvent : EntityTargetActionEvent;

public sealed partial class HatchEvent : InstantActionEvent;
