/*
 * Registered entity component that stores two initially empty sets of Condemnation values for each
 * entity that has it.
 */
using Robust.Shared.GameObjects;
using Robust.Shared.ViewVariables;

namespace Content.Velrivo.Server.PlayerListener;

[RegisterComponent]
public sealed partial class DormNotifierComponent : Component
{
    /// <summary>
    /// Shown read-only in ViewVariables; equal Condemnation entries are stored only once.
    /// </summary>
    [ViewVariables(VVAccess.ReadOnly)]
    public HashSet<Condemnation> Potential = new();

    /// <summary>
    /// Unlike Potential, this set is not exposed through ViewVariables.
    /// </summary>
    public HashSet<Condemnation> Condemned = new();
}
