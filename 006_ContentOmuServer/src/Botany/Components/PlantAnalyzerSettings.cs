/*
 * Holds two data-loadable plant analyzer values, a scan delay and a maximum scan range.
 */
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Omu.Server.Botany.Components;

[DataRecord]
public partial record struct PlantAnalyzerSettings()
{
    [DataField]
    public float ScanDelay = 1.5f;

    [DataField]
    public float MaxScanRange = 2f;
}
