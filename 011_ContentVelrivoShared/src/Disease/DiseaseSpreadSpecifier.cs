/*
 * Holds one disease spread setting (chance, power and spread prototype id) as data that can be
 * read from data files and sent over the network.
 */
using System.Diagnostics.CodeAnalysis;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Disease;

[Serializable, NetSerializable, DataDefinition]
public sealed partial class DiseaseSpreadSpecifier(
    float chance,
    float power,
    ProtoId<DiseaseSpreadPrototype> type
)
{
    [DataField]
    public float Chance = chance;

    [DataField]
    public float Power = power;

    /// <summary>
    /// In data files this field is written as spreadType, not type.
    /// </summary>
    [DataField("spreadType")]
    public ProtoId<DiseaseSpreadPrototype> Type = type;

    /// <summary>
    /// Parameterless form sets chance 1, power 1 and spread type Debug.
    /// </summary>
    public DiseaseSpreadSpecifier() : this(1f, 1f, "Debug")
    {
    }
}
