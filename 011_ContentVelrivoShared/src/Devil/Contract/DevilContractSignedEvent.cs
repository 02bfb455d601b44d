using Robust.Shared.GameObjects;

namespace Content.Velrivo.Shared.Devil.Contract;

/// <summary>
/// Raised on whoever signs a devil's contract.
/// </summary>
[ByRefEvent]
public readonly record struct DevilContractSignedEvent;
