using Robust.Shared.Serialization;

namespace Content.Omu.Shared.Arcade;

/// <summary>
/// The Polybius cabinet's window, which sends <see cref="PolybiusArcadePlayMessage"/>.
/// </summary>
[Serializable, NetSerializable]
public enum PolybiusArcadeUiKey : byte
{
    Key,
}
