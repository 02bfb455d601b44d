/*
 * Abstract entity system declaring two per-entity boolean queries, IsSlimed and IsVictim.
 */
namespace Content.Trauma.Common.Xenomorphs;

public abstract class CommonXenomorphSystem : EntitySystem
{
    public abstract bool IsSlimed(EntityUid uid);

    public abstract bool IsVictim(EntityUid uid);
}
