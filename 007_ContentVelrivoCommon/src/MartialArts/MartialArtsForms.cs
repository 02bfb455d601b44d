using Robust.Shared.Serialization;

namespace Content.Velrivo.Common.MartialArts;

/// <summary>
/// The martial arts an entity can be granted or barred from.
/// </summary>
[Serializable, NetSerializable]
public enum MartialArtsForms : byte
{
    Wrestling,
    HellRipping,
}
