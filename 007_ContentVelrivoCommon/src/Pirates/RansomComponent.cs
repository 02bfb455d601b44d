using Robust.Shared.GameObjects;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Common.Pirates;

/// <summary>
/// This is used for/as a marker for piracy ransom events.
/// </summary>
[RegisterComponent]
public sealed partial class RansomComponent : Component;
