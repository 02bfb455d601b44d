using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.TypeSerializers.Interfaces;

namespace Content.Velrivo.Shared.Xenobiology.Components;

/// <summary>
/// Decorative component for slimes being eaten.
/// </summary>
[RegisterComponent]
public sealed partial class BeingEatenComponent : Component;
