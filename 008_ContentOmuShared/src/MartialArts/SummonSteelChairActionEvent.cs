using Content.Shared.Actions;

namespace Content.Omu.Shared.MartialArts;

public sealed partial class SummonSteelChairActionEvent : InstantActionEvent;
