/*
 * Abstract entity system declaring a setter for a user's nullable secondary swap target tied to an
 * action, and a parameterless StopTargeting event.
 */
namespace Content.Trauma.Common.Wizard;

public abstract class CommonSpellsSystem : EntitySystem
{
    public abstract void SetSwapSecondaryTarget(EntityUid user, EntityUid? target, EntityUid action);

    public abstract event Action StopTargeting;
}
