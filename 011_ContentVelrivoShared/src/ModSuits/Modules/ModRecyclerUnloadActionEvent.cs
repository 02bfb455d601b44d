using Content.Shared.Actions;

namespace Content.Velrivo.Shared.ModSuits.Modules;

public sealed partial class ModRecyclerUnloadActionEvent : InstantActionEvent;
