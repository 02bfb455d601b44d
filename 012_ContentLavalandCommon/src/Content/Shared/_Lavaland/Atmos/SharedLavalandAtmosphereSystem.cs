using Content.Shared.Atmos;
using Robust.Shared.GameObjects;

namespace Content.Shared._Lavaland.Atmos;

/// <summary>
/// The air of a lavaland map, the same on every tile of it.
/// </summary>
[RegisterComponent]
public sealed partial class LavalandAtmosphereComponent : Component
{
    [DataField]
    public GasMixture Mixture = new();
}

public class SharedLavalandAtmosphereSystem : EntitySystem
{
    /// <summary>
    /// The air at the entity's tile, or null off a lavaland map.
    /// </summary>
    public GasMixture? GetTileMixture(EntityUid uid)
    {
        return TryComp(Transform(uid).MapUid, out LavalandAtmosphereComponent? atmos) ? atmos.Mixture : null;
    }
}
