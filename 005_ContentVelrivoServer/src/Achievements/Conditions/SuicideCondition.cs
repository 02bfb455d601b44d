using System.Diagnostics.CodeAnalysis;
using Content.Shared.Body.Components;
using Content.Shared.Interaction.Events;
using Content.Shared.Tag;
using Robust.Shared.Prototypes;
using Robust.Shared.Serialization;
using Content.Server.Chat;

namespace Content.Velrivo.Server.Achievements.Conditions;

[DataDefinition]
public sealed partial class SuicideCondition : AchievementCondition;
