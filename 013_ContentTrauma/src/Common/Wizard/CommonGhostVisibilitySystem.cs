/*
 * Abstract entity system declaring a per-entity visibility query and a parameterless query on
 * whether ghosts are visible.
 */
using Content.Trauma.Common.Wizard;

namespace Content.Trauma.Common.Wizard;

public abstract class CommonGhostVisibilitySystem : EntitySystem
{
    public abstract bool IsVisible(EntityUid uid);

    public abstract bool GhostsVisible();
}
