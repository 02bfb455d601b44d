using Robust.Shared.GameObjects;
using Robust.Shared.GameStates;

namespace Content.Velrivo.Common.BlockHandsOnBuckle;

/// <summary>
/// This component blocks items from being drawn to the held hands if someone is buckled.
/// </summary>
[RegisterComponent]
public sealed partial class BlockHandsOnBuckleComponent : Component;
