// Stand-in for the base game's weapons: Content.Shared.Weapons.*. A gun's modifiers are its base values passed through GunRefreshModifiersEvent.
using System.Numerics;
using Content.Shared.Projectiles;
using Content.Shared.Weapons.Ranged.Components;
using Content.Shared.Weapons.Ranged.Events;
using Robust.Shared.Physics.Systems;

namespace Content.Shared.Weapons.Ranged.Components
{
    [RegisterComponent]
    public sealed partial class GunComponent : Component
    {
        /// <summary>Who last held the gun when its modifiers were refreshed.</summary>
        [ViewVariables]
        public EntityUid? Holder;

        [DataField]
        public float FireRate = 8f;

        [DataField]
        public Angle MinAngle = Angle.Zero;

        [DataField]
        public Angle MaxAngle = Angle.FromDegrees(2);

        [DataField]
        public Angle AngleIncrease = Angle.FromDegrees(0.5);

        [DataField]
        public float ProjectileSpeed = 25f;

        [ViewVariables]
        public float FireRateModified;

        [ViewVariables]
        public Angle MinAngleModified;

        [ViewVariables]
        public Angle MaxAngleModified;

        [ViewVariables]
        public Angle AngleIncreaseModified;

        [ViewVariables]
        public float ProjectileSpeedModified;
    }
}

namespace Content.Shared.Weapons.Ranged.Events
{
    [ByRefEvent]
    public record struct GunRefreshModifiersEvent(Entity<GunComponent> Gun, float FireRate, Angle MinAngle, Angle MaxAngle, Angle AngleIncrease, float ProjectileSpeed);

    /// <summary>Raised on the shooter before a gun fires.</summary>
    [ByRefEvent]
    public record struct SelfBeforeGunShotEvent(EntityUid Shooter, Entity<GunComponent> Gun);
}

namespace Content.Shared.Weapons.Ranged.Systems
{
    public abstract class SharedGunSystem : EntitySystem
    {
        [Dependency] private readonly SharedPhysicsSystem _physics = default!;

        public void RefreshModifiers(Entity<GunComponent?> gun, EntityUid? user = null)
        {
            if (!Resolve(gun, ref gun.Comp, false))
                return;
            var comp = gun.Comp;
            if (user != null)
                comp.Holder = user;
            var ev = new GunRefreshModifiersEvent((gun.Owner, comp), comp.FireRate, comp.MinAngle, comp.MaxAngle, comp.AngleIncrease, comp.ProjectileSpeed);
            RaiseLocalEvent(gun.Owner, ref ev);
            comp.FireRateModified = ev.FireRate;
            comp.MinAngleModified = ev.MinAngle;
            comp.MaxAngleModified = ev.MaxAngle;
            comp.AngleIncreaseModified = ev.AngleIncrease;
            comp.ProjectileSpeedModified = ev.ProjectileSpeed;
            Dirty(gun.Owner, comp);
        }

        /// <summary>Sends the projectile along the direction at the speed, on top of the shooter's own velocity.</summary>
        public void ShootProjectile(EntityUid uid, Vector2 direction, Vector2 gunVelocity, EntityUid? gunUid, EntityUid? user = null, float speed = 20f)
        {
            var velocity = gunVelocity + (direction == Vector2.Zero ? Vector2.Zero : Vector2.Normalize(direction) * speed);
            _physics.SetLinearVelocity(uid, velocity);
            if (TryComp(uid, out ProjectileComponent? projectile))
            {
                projectile.Shooter = user;
                projectile.Weapon = gunUid;
            }
        }
    }

    public sealed class GunSystem : SharedGunSystem;
}

namespace Content.Shared.Weapons.Melee.Events
{
    /// <summary>Raised on the attacker when a melee attack is made.</summary>
    [ByRefEvent]
    public record struct MeleeAttackEvent(EntityUid Weapon);

    /// <summary>Raised on the weapon when a melee swing lands, with what it hit.</summary>
    public sealed class MeleeHitEvent(List<EntityUid> hitEntities, EntityUid user, EntityUid weapon) : HandledEntityEventArgs
    {
        public readonly IReadOnlyList<EntityUid> HitEntities = hitEntities;
        public readonly EntityUid User = user;
        public readonly EntityUid Weapon = weapon;

        /// <summary>Whether the swing hit anything.</summary>
        public bool IsHit => HitEntities.Count > 0;
    }

    /// <summary>Raised on what a melee attack hits; Used is the weapon, or the attacker itself when bare-handed.</summary>
    public sealed class AttackedEvent(EntityUid used, EntityUid user) : HandledEntityEventArgs
    {
        public readonly EntityUid Used = used;
        public readonly EntityUid User = user;
    }
}

namespace Content.Shared.Weapons.Melee
{
    using System.Diagnostics.CodeAnalysis;
    using Content.Shared.CombatMode;
    using Content.Shared.Damage;
    using Content.Shared.Hands.EntitySystems;
    using Content.Shared.Weapons.Melee.Events;

    /// <summary>What a weapon, or a bare-handed mob, deals on a light attack.</summary>
    [RegisterComponent]
    public sealed partial class MeleeWeaponComponent : Component
    {
        [DataField]
        public DamageSpecifier Damage = new();
    }

    public sealed class SharedMeleeWeaponSystem : EntitySystem
    {
        [Dependency] private readonly SharedHandsSystem _hands = default!;
        [Dependency] private readonly DamageableSystem _damageable = default!;

        /// <summary>The active held weapon, else the mob's own.</summary>
        public bool TryGetWeapon(EntityUid entity, out EntityUid weaponUid, [NotNullWhen(true)] out MeleeWeaponComponent? melee)
        {
            weaponUid = _hands.GetActiveItem(entity) is { } held && HasComp<MeleeWeaponComponent>(held) ? held : entity;
            return TryComp(weaponUid, out melee);
        }

        /// <summary>Hits the target with the weapon's damage.</summary>
        public bool AttemptLightAttack(EntityUid user, EntityUid weaponUid, MeleeWeaponComponent weapon, EntityUid target)
        {
            _damageable.TryChangeDamage(target, weapon.Damage, origin: user);
            RaiseLocalEvent(weaponUid, new MeleeHitEvent([target], user, weaponUid));
            RaiseLocalEvent(target, new AttackedEvent(weaponUid, user));
            return true;
        }

        /// <summary>Shoves the target.</summary>
        public bool AttemptDisarmAttack(EntityUid user, EntityUid weaponUid, MeleeWeaponComponent weapon, EntityUid target)
        {
            RaiseLocalEvent(target, new DisarmedEvent(target, user));
            return true;
        }
    }
}
