/*
 * Per-entity pull state, which only PolybiusPullSystem may access: a flag recording whether
 * no-rotate was added.
 */
using Content.Omu.Shared.Arcade;
using Robust.Shared.GameObjects;
using Robust.Shared.Analyzers;

namespace Content.Omu.Server.Arcade;

[RegisterComponent, Access(typeof(PolybiusPullSystem))]
public sealed partial class PolybiusPulledComponent : Component
{
    public bool AddedNoRotate;
}
