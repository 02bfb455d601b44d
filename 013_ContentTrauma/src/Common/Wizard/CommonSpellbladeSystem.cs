/*
 * Abstract entity system declaring one boolean check on a user entity, left for a derived system
 * to implement.
 */
using System.Diagnostics.CodeAnalysis;

namespace Content.Trauma.Common.Wizard;

public abstract class CommonSpellbladeSystem : EntitySystem
{
    public abstract bool IsHoldingItemWithFireSpellbladeEnchantmentComponent(EntityUid user);
}
