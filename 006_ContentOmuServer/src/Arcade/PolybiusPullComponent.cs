/*
 * Tunable pull acceleration and range values, which only PolybiusPullSystem may access.
 */
using Content.Omu.Shared.Arcade;
using Robust.Shared.GameObjects;
using Robust.Shared.Analyzers;
using Robust.Shared.Serialization.Manager.Attributes;

namespace Content.Omu.Server.Arcade;

[RegisterComponent, Access(typeof(PolybiusPullSystem))]
public sealed partial class PolybiusPullComponent : Component
{
    [DataField]
    public float Acceleration = 1.5f;

    [DataField]
    public float Range = 1.5f;
}
