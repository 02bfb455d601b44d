/*
 * Abstract entity system declaring DoRays, which takes map coordinates, two colors and optional
 * tuning values and returns a nullable entity.
 */
using System.Numerics;
using Robust.Shared.Map;
using Robust.Shared.Maths;

namespace Content.Trauma.Common.Wizard;

public abstract class CommonRaysSystem : EntitySystem
{
    /// <summary>
    /// When not passed, min is 5, max is 10, both vectors are null, the prototype is EffectRay and
    /// server is true.
    /// </summary>
    public abstract EntityUid? DoRays(
        MapCoordinates coords, Color colorA, Color colorB, int min = 5, int max = 10,
        Vector2? minMaxRadius = null, Vector2? minMaxEnergy = null,
        string proto = "EffectRay",
        bool server = true
        );
}
