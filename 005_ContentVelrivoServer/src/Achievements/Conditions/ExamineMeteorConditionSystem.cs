/*
 * Advances every achievement attached to an ExamineMeteorCondition for whoever examines an entity
 * that has a MeteorComponent. The examiner is handed to the inherited ProgressAll, so the credit
 * goes to the viewer and not to the meteor.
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

public sealed class ExamineMeteorConditionSystem : AchievementConditionSystem<ExamineMeteorCondition>
{
    public override void Initialize()
    {
        base.Initialize();
        SubscribeLocalEvent<MeteorComponent, ExaminedEvent>(OnExamined);
    }

    private void OnExamined(Entity<MeteorComponent> ent, ref ExaminedEvent args)
    {
        // Examines from outside details range are ignored and add no progress.
        if (args.IsInDetailsRange)
            ProgressAll(args.Examiner);
    }
}
