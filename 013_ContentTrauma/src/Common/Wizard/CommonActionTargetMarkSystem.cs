/*
 * Abstract entity system declaring SetMark, which takes a lock-on mark action and a nullable
 * target.
 */
namespace Content.Trauma.Common.Wizard;

public abstract class CommonActionTargetMarkSystem : EntitySystem
{
    public abstract void SetMark(Entity<LockOnMarkActionComponent> ent, EntityUid? targetUid);
}
