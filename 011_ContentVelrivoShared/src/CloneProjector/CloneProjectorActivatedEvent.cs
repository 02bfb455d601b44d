using Content.Shared.Actions;
using Robust.Shared.Prototypes;

namespace Content.Velrivo.Shared.CloneProjector;

public sealed partial class CloneProjectorActivatedEvent : InstantActionEvent;
