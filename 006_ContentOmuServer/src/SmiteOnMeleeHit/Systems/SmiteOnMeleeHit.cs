/*
 * Destroys whatever a weapon with SmiteOnMeleeHitComponent strikes in melee. Each consumed
 * non-projectile is logged, and admins are alerted when it has humanoid appearance, an actor or a
 * steal-target component. Player-controlled targets are thunderstruck, other non-projectiles leave
 * ash, and every hit entity is queued for deletion.
 */
using Content.Velrivo.Shared.MisandryBox.Smites;
using Content.Omu.Server.SmiteOnMeleeHit.Components;
using Content.Server._Shitmed.ItemSwitch;
using Content.Server.Chat.Managers;
using Content.Shared.Administration.Logs;
using Content.Shared.Chat;
using Content.Shared.Database;
using Content.Shared.Humanoid;
using Content.Shared.Objectives.Components;
using Content.Shared.Projectiles;
using Content.Shared.Weapons.Melee.Events;
using Robust.Shared.GameObjects;
using Robust.Shared.Player;
#pragma warning disable CA2252
#pragma warning restore CA2252

namespace Content.Omu.Server.SmiteOnMeleeHit.Systems;

public sealed class SmiteOnMeleeHit : EntitySystem
{
    [Dependency] private readonly ThunderstrikeSystem _thunderstrikeSystem = null!;
    [Dependency] private readonly ISharedAdminLogManager _adminLog = null!;
    [Dependency] private readonly IChatManager _achat = null!;

    private const string JSTARE = "/Textures/_Omu/ScreenEffects/JohnStare.png";

    public override void Initialize()
    {
        base.Initialize();

        // The handler runs after ItemSwitchSystem, so that system handles the hit before these
        // targets are deleted.
        SubscribeLocalEvent<SmiteOnMeleeHitComponent, MeleeHitEvent>(
            OnHit,
            after: new[] { typeof(ItemSwitchSystem) });
    }

    private void OnHit(Entity<SmiteOnMeleeHitComponent> ent, ref MeleeHitEvent args)
    {
        if (!args.IsHit || args.HitEntities.Count == 0)
            return;

        foreach (var hit in args.HitEntities)
        {
            // Projectiles skip logging, the alert, the smite and the ash, but are still deleted
            // below.
            if (!HasComp<ProjectileComponent>(hit))
            {
                _adminLog.Add(LogType.ForceFeed, $"SmiteOnMeleeHit {ToPrettyString(args.Weapon)} has consumed {ToPrettyString(hit)}");
                if (HasComp<HumanoidAppearanceComponent>(hit)
                    || HasComp<ActorComponent>(hit)
                    || HasComp<StealTargetComponent>(hit))
                {
                    _achat.SendAdminAlert($@"SmiteOnMeleeHit {ToPrettyString(args.Weapon)} has consumed {ToPrettyString(hit)}");
                }

                if (HasComp<ActorComponent>(hit))
                {
                    // Targets with an actor get the thunderstrike and the JSTARE texture path,
                    // with no ash.
                    _thunderstrikeSystem.Smite(hit, true, null, JSTARE);
                } else EntityManager.SpawnEntity("Ash", Transform(hit).Coordinates);
            }

            QueueDel(hit);
        }

        // The hit is marked handled even when every hit entity was a projectile.
        args.Handled = true;
    }
}
