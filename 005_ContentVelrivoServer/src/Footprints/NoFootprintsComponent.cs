using Robust.Shared.Prototypes;
using Robust.Shared.GameStates;
using Robust.Shared.Serialization;

namespace Content.Velrivo.Server.Footprints;

/// <summary>
/// Prevents leaving footprints.
/// </summary>
[RegisterComponent]
public sealed partial class NoFootprintsComponent : Component;
