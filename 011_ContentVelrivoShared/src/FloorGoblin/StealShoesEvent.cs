using Content.Shared.Actions;

namespace Content.Velrivo.Shared.FloorGoblin;

public sealed partial class StealShoesEvent : EntityTargetActionEvent;
