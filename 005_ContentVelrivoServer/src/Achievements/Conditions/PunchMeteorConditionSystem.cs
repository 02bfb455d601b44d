/*
 * Advances every PunchMeteorCondition achievement for an attacker who hits an entity with a
 * MeteorComponent. Progress goes to the attacker, and only when the hit is made without a separate
 * weapon entity.
 */
using System.Diagnostics.CodeAnalysis;
using JetBrains.Annotations;
using Content.Velrivo.Common.Surgery;
using Content.Server.Mining;
using Content.Shared.Examine;
using Content.Shared.Weapons.Melee.Events;
using Robust.Shared.GameObjects;
using Robust.Shared.Player;
using Robust.Shared.Serialization;
using Robust.Shared.Serialization.Manager;
using Robust.Shared.Serialization.Manager.Attributes;
using Robust.Shared.Serialization.Manager.Definition;
using Robust.Shared.Serialization.Markdown;
using Robust.Shared.Serialization.Markdown.Mapping;
using Robust.Shared.Serialization.Markdown.Validation;
using Robust.Shared.Serialization.Markdown.Value;
using Robust.Shared.Serialization.TypeSerializers.Interfaces;
using Content.Shared.Mobs;

namespace Content.Velrivo.Server.Achievements.Conditions;

public sealed class PunchMeteorConditionSystem : AchievementConditionSystem<PunchMeteorCondition>
{
    public override void Initialize()
    {
        base.Initialize();
        SubscribeLocalEvent<MeteorComponent, AttackedEvent>(OnAttacked);
    }

    private void OnAttacked(Entity<MeteorComponent> ent, ref AttackedEvent args)
    {
        // The hit counts only when the entity used for it is the attacker itself, so swings with a
        // held item add nothing.
        if (args.User == args.Used)
            ProgressAll(args.User);
    }
}
