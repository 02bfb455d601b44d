// Stand-in for the base game's atmosphere constants: Content.Shared.Atmos.
namespace Content.Shared.Atmos;

public static class Atmospherics
{
    /// <summary>Standard sea-level pressure, in kPa.</summary>
    public const float OneAtmosphere = 101.325f;
}
