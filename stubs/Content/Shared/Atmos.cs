// Stand-in for the base game's atmosphere constants: Content.Shared.Atmos.
namespace Content.Shared.Atmos;

public static class Atmospherics
{
    /// <summary>Standard sea-level pressure, in kPa.</summary>
    public const float OneAtmosphere = 101.325f;
}

/// <summary>A body of gas: pressure from its moles, temperature and volume.</summary>
[DataDefinition]
public sealed partial class GasMixture
{
    [DataField]
    public float TotalMoles;

    [DataField]
    public float Temperature = 293.15f;

    [DataField]
    public float Volume = 2500f;

    /// <summary>In kPa, by the ideal gas law.</summary>
    public float Pressure => Volume <= 0f ? 0f : TotalMoles * 8.314462618f * Temperature / Volume;
}
