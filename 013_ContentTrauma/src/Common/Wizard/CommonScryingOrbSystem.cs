/*
 * Abstract entity system declaring one boolean query on whether an entity has a scrying orb
 * equipped.
 */
namespace Content.Trauma.Common.Wizard;

public abstract class CommonScryingOrbSystem : EntitySystem
{
    public abstract bool IsScryingOrbEquipped(EntityUid uid);
}
