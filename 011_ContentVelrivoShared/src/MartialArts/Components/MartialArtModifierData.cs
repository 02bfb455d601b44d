using Robust.Shared.Serialization;

namespace Content.Velrivo.Shared.MartialArts.Components;

/// <summary>
/// The kinds of stat a martial art modifier changes; each has its own limits in
/// <see cref="MartialArtModifiersComponent.MinMaxModifiersMultipliers"/>.
/// </summary>
[Serializable, NetSerializable]
public enum MartialArtModifierType : byte
{
    Speed,
    Damage,
    Armor,
    Stamina,
}

/// <summary>
/// One active modifier: the stat it changes and by what multiplier.
/// </summary>
[Serializable, NetSerializable, DataRecord]
public partial record struct MartialArtModifierData(MartialArtModifierType Type, float Multiplier);
