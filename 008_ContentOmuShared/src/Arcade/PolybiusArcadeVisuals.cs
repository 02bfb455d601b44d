using Robust.Shared.Serialization;

namespace Content.Omu.Shared.Arcade;

/// <summary>
/// Appearance keys of the Polybius cabinet.
/// </summary>
[Serializable, NetSerializable]
public enum PolybiusArcadeVisuals : byte
{
    /// <summary>
    /// A bool: whether the screen shows its spiral.
    /// </summary>
    Spiraling,
}
