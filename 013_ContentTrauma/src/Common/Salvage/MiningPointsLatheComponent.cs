using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;
using Robust.Shared.Analyzers;
using Robust.Shared.Serialization;

namespace Content.Trauma.Common.Salvage;

/// <summary>
/// Requires <c>MiningPointsComponent</c> on the entity.
/// Required for the lathe UI and prototypes to show up in it.
/// </summary>
[RegisterComponent, NetworkedComponent]
public sealed partial class MiningPointsLatheComponent : Component;
