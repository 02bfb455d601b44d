using Content.Shared.Actions;
using Content.Shared.DoAfter;
using Robust.Shared.Serialization;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.ModSuits;

public sealed partial class ModSuitActivateActionEvent : InstantActionEvent;
