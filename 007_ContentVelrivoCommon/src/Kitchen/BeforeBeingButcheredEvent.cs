/*
 * By-ref event fired before butchering, with the weapon, which may be null.
 */
namespace Content.Velrivo.Common.Kitchen;

[ByRefEvent]
public record struct BeforeBeingButcheredEvent(EntityUid? Weapon);
