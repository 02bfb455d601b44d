/*
 * Holds one growth stage's settings, readable from data definitions and serializable for network
 * transfer.
 */
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Velrivo.Shared.Xenobiology.Components;

[DataDefinition, Serializable, NetSerializable]
public sealed partial class GrowthStageData
{
    [DataField] public string NextStage { get; set; }

    [DataField] public string Sprite { get; set; }

    /// <summary>
    /// Defaults to empty, unlike the other two properties, which have no initializer.
    /// </summary>
    [DataField] public string DisplayName { get; set; } = string.Empty;
}
